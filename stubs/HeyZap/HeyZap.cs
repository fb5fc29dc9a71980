// Stand-in for the HeyZap social service behind TFHeyZap: keeps what is sent; nobody is logged in.
using System.Collections.Generic;
using UnityEngine;

public static class HeyZap
{
	public static readonly List<string> sent = new List<string>();

	static HeyZap() { EngineHost.OnReset += () => sent.Clear(); }

	public static void UnlockAchievement(string achievementId) { sent.Add("achievement " + achievementId); }
	public static void SubmitScore(string leaderboardId, int score, string displayScore) { sent.Add("score " + leaderboardId + " " + score + " " + displayScore); }
}
