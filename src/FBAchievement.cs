using UnityEngine;

/// <summary>
/// Facebook achievements: progress goes to the player's Graph achievements.
/// </summary>
public static class FBAchievement
{
	public static void SetProgress(string facebookID, float progress)
	{
		if (facebookID == null || facebookID.Length == 0) {
			return;
		}
		Facebook.instance.post("me/achievements?achievement=" + facebookID + "&progress=" + progress, Posted);
	}

	static void Posted(string error, object result)
	{
		if (error != null) {
			Debug.Log("FBAchievement " + error);
		}
	}
}
