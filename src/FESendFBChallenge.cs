using UnityEngine;

/// <summary>
/// Sends our score on a level to Facebook friends as a challenge.
/// </summary>
public static class FESendFBChallenge
{
	/// <summary>
	/// Gets the message to show the player when the send failed, or null.
	/// </summary>
	public delegate void SendCallBack(string message);

	/// <summary>
	/// fbUserList is a comma separated list of Facebook IDs without their prefix.
	/// </summary>
	public static void SendChallenges(SendCallBack callBack, string fbUserList, TFLevelDefinition level, int score, ulong metaData)
	{
		string data = level.LevelSeries + "," + level.LevelArea + "," + level.LevelNumber + "," + score + "," + metaData;
		Facebook.instance.post("me/apprequests?to=" + fbUserList + "&data=" + data, (error, result) => {
			Debug.Log("FESendFBChallenge " + (error == null ? "sent" : error));
			callBack(error == null ? null : Language.Get("ChallengeNotSent"));
		});
	}
}
