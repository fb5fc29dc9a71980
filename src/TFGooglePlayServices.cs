using UnityEngine;

/// <summary>
/// Google Play games: achievements and leaderboards. It exists on Android, where PhiGame starts it.
/// </summary>
public class TFGooglePlayServices : UtilsMonoSingleton<TFGooglePlayServices>
{
	public void SetAchievement(string achievementID, float progress)
	{
		GooglePlayGames.ReportProgress(achievementID, progress);
	}

	public void SubmitScore(string leaderboardID, int score)
	{
		GooglePlayGames.ReportScore(leaderboardID, score);
	}
}
