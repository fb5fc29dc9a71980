/*
 * Records the highest progress reported for each achievement id during the session and forwards
 * each report to the achievement's linked services. SetProgress takes a percent from 0 to 100 and
 * passes a 0 to 1 fraction to FBAchievement and TFGooglePlayServices. It calls TFHeyZap only at
 * 100 or more. Ids not registered in TFAchievement.allAchievements are recorded but sent nowhere.
 */
using System.Collections.Generic;

public class TFAchievementManager
{
	private static Dictionary<int, float> achievedThisSession = new Dictionary<int, float>();
	private static bool initialized = false;
	private static bool requestOnGoing = false;

	private static Dictionary<string, object> emptyDict = new Dictionary<string, object>();
	
	public static void Init()
	{
		if (initialized == false)
		{
			initialized = true;
		}
	}

	public static void Unlock(int id)
	{
		// Unlocking is a report of 100 percent, which also reaches the TFHeyZap branch.
		SetProgress(id, 100.0f);
	}

	public static void SetProgress(int id, float percent)
	{
		bool progressIncreased = false;
		//if we are showing that an achievment has increase progress since we last showed it
		if (achievedThisSession.ContainsKey(id))
		{
			if (achievedThisSession[id] < percent)
			{
				progressIncreased = true;
				achievedThisSession[id] = percent;
			}
		}
		else
		{
			achievedThisSession.Add(id, percent);
			progressIncreased =  true;
		}
		

		{
			if (TFAchievement.allAchievements.ContainsKey(id))
			{
				TFAchievement achievement = TFAchievement.allAchievements[id];
				FBAchievement.SetProgress(achievement.facebookID, percent/100.0f);
				// The Google Play call needs a non-empty id and an existing TFGooglePlayServices
				// instance.
				if (achievement.googlePlayID != null && achievement.googlePlayID.Length > 0 && TFGooglePlayServices.Exists())
				{								
					TFGooglePlayServices.Instance.SetAchievement(achievement.googlePlayID, percent/100.0f); 
				}
				if (percent >= 100.0f && achievement.heyZapGoogleID != null && achievement.heyZapGoogleID.Length > 0)
				{
					TFHeyZap.Instance.UnlockAchievement(achievement.heyZapGoogleID); 
				}
			}
		}
	}
}
