/*
 * Hands achievement unlocks and leaderboard scores straight to the HeyZap library; a score goes
 * with its own display text.
 */
using UnityEngine;

/// <summary>
/// HeyZap: achievements and leaderboards.
/// </summary>
public class TFHeyZap : UtilsMonoSingleton<TFHeyZap>
{
	public void UnlockAchievement(string achievementID)
	{
		HeyZap.UnlockAchievement(achievementID);
	}

	public void SubmitScore(string leaderboardID, int score, string displayScore)
	{
		HeyZap.SubmitScore(leaderboardID, score, displayScore);
	}
}
