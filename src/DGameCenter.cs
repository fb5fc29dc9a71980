using UnityEngine;

/// <summary>
/// Game Center, the iOS players' service. Nobody is signed in to it here, so a challenge sent on a
/// leaderboard reaches no one and is only logged.
/// </summary>
public static class DGameCenter
{
	public static void Challenge(DLeaderboard leaderboard)
	{
		Debug.Log("DGameCenter: not signed in, no challenge on " + leaderboard.ID);
	}
}
