// Stand-in for the Google Play games service behind TFGooglePlayServices: keeps what is sent;
// nobody is signed in.
using System.Collections.Generic;
using UnityEngine;

public static class GooglePlayGames
{
	public static readonly List<string> sent = new List<string>();

	static GooglePlayGames() { EngineHost.OnReset += () => sent.Clear(); }

	public static void ReportProgress(string achievementId, float progress) { sent.Add("achievement " + achievementId + " " + progress); }
	public static void ReportScore(string leaderboardId, long score) { sent.Add("score " + leaderboardId + " " + score); }
}
