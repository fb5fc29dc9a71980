using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level, on its own object under its area. Its series, area and number come from where it
/// sits (its area numbers its levels 1.. in order), and its progress is kept in saved preferences
/// under keys made of them.
/// </summary>
public class TFLevelDefinition : MonoBehaviour
{
	public string levelScene;					// the scene that holds the level's objects
	public int[] targets = new int[3];			// the scores for one, two and three stars
	public int unlockCost;						// coins to buy the level while it is locked
	public string lockedText;					// language key of the text shown while locked; none shows nothing
	public bool scrollToStadiumAfterUnlockDlg;
	public int unlockedAtPlayerLevel;			// the player level that unlocks it, 0 for none
	public TFPowerUpBase.powerUpType[] bannedPowerUps = new TFPowerUpBase.powerUpType[0];	// the power-ups it does not allow

	[System.NonSerialized]
	public List<DChallengeBase> challenges = new List<DChallengeBase>();	// other players' challenges on this level

	// The level scene loaded last; its root stays until another level is loaded.
	static string loadedScene;

	public int LevelSeries { get; private set; }
	public TFLevelManager.AreaType LevelArea { get; private set; }
	public int LevelNumber { get; private set; }

	public void SetPlace(int series, TFLevelManager.AreaType area, int number)
	{
		LevelSeries = series;
		LevelArea = area;
		LevelNumber = number;
	}

	string Key(string name)
	{
		return "LvlDef_" + LevelSeries + "A" + LevelArea + "L" + LevelNumber + name;
	}

	public static string GetLastLevelUnlockedKey()
	{
		return "LvlDef_LastUnlocked";
	}

	public bool GetUnlocked()
	{
		return TDPlayerPrefs.GetInt(Key("Unlocked"), 0) == 1;
	}

	public bool IsUnlocked()
	{
		return GetUnlocked();
	}

	/// <summary>
	/// Unlocking a locked level marks it newly unlocked and the last level unlocked ("series,area,level").
	/// </summary>
	public void SetUnlocked(bool unlocked)
	{
		if (unlocked && !GetUnlocked())
		{
			TDPlayerPrefs.SetInt(Key("New"), 1);
			TDPlayerPrefs.SetString(GetLastLevelUnlockedKey(), LevelSeries + "," + LevelArea + "," + LevelNumber);
		}
		TDPlayerPrefs.SetInt(Key("Unlocked"), unlocked ? 1 : 0);
	}

	public void SetLocked()
	{
		SetUnlocked(false);
		ClearNewlyUnlocked();
	}

	public bool GetNewlyUnlocked()
	{
		return GetUnlocked() && TDPlayerPrefs.GetInt(Key("New"), 0) == 1;
	}

	public void ClearNewlyUnlocked()
	{
		TDPlayerPrefs.SetInt(Key("New"), 0);
	}

	/// <summary>
	/// -1 until the level is first scored.
	/// </summary>
	public int GetScore()
	{
		return TDPlayerPrefs.GetInt(Key("Score"), -1);
	}

	public int GetNumStars()
	{
		return TDPlayerPrefs.GetInt(Key("Stars"), 0);
	}

	public int GetTarget(int stars)
	{
		return targets[stars - 1];
	}

	public int GetPBBikeID()
	{
		return TDPlayerPrefs.GetInt(Key("PBBike"), -1);
	}

	public int[] GetPBBikeParts()
	{
		int[] parts = new int[4];
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i] = TDPlayerPrefs.GetInt(Key("PBPart" + i), -1);
		}
		return parts;
	}

	/// <summary>
	/// Saves a best score with the bike and parts it was made on, and the stars it earns (one for
	/// each target reached); the registry's star total follows. -1 everywhere is the reset marker.
	/// </summary>
	public void SetScore(int score, float startingRevs, float rampHeight, int bikeID, int[] bikeParts)
	{
		int stars = 0;
		while (stars < targets.Length && score >= targets[stars])
		{
			stars++;
		}
		TFLevelManager.Instance.AddLevelStars(stars - GetNumStars());
		TDPlayerPrefs.SetInt(Key("Stars"), stars);
		TDPlayerPrefs.SetInt(Key("Score"), score);
		TDPlayerPrefs.SetFloat(Key("Revs"), startingRevs);
		TDPlayerPrefs.SetFloat(Key("Height"), rampHeight);
		TDPlayerPrefs.SetInt(Key("PBBike"), bikeID);
		for (int i = 0; i < bikeParts.Length; i++)
		{
			TDPlayerPrefs.SetInt(Key("PBPart" + i), bikeParts[i]);
		}
	}

	public void ResetScore()
	{
		SetScore(-1, -1f, -1f, -1, TFLevelManager.Instance.GetResetBikeParts());
	}

	/// <summary>
	/// An attempt is a start of the level, which the loading screen counts.
	/// </summary>
	public int GetNumAttempts()
	{
		return TDPlayerPrefs.GetInt(Key("Attempts"), 0);
	}

	public void AddAttempt()
	{
		TDPlayerPrefs.SetInt(Key("Attempts"), GetNumAttempts() + 1);
	}

	public bool HasLevelBeenPlayed()
	{
		return GetNumAttempts() > 0;
	}

	public void ResetConsecutiveShortFalls()
	{
		TDPlayerPrefs.SetInt(Key("ShortFalls"), 0);
	}

	public void ResetConsecutiveOverRuns()
	{
		TDPlayerPrefs.SetInt(Key("OverRuns"), 0);
	}

	public void ResetConsecutiveCrashLandings()
	{
		TDPlayerPrefs.SetInt(Key("CrashLandings"), 0);
	}

	public int GetUnlockCost()
	{
		return unlockCost;
	}

	public string GetLockedText()
	{
		return string.IsNullOrEmpty(lockedText) ? null : Language.Get(lockedText);
	}

	public bool ScrollToStadiumAfterUnlockDlg()
	{
		return scrollToStadiumAfterUnlockDlg;
	}

	/// <summary>
	/// True when the player has reached the area of every level that the unlockers on this level
	/// require, so the level may be bought.
	/// </summary>
	public bool AreAllAreasInUnlockRequirementUnlocked()
	{
		foreach (TFLevelUnlockBase unlocker in GetComponents<TFLevelUnlockBase>())
		{
			if (!TFLevelManager.Instance.IsLevelUnLocked(unlocker.requiredSeries, unlocker.requiredArea, 1))
			{
				return false;
			}
		}
		return true;
	}

	public bool DoesLevelAllowPowerup(TFPowerUpBase.powerUpType powerUp)
	{
		return System.Array.IndexOf(bannedPowerUps, powerUp) < 0;
	}

	public bool IsLevelLoaded()
	{
		return loadedScene == levelScene && Resources.FindObjectsOfTypeAll(typeof(UtilsDestroyOnLevelChange)).Length > 0;
	}

	public AsyncOperation LoadLevel()
	{
		loadedScene = levelScene;
		return Application.LoadLevelAdditiveAsync(levelScene);
	}
}
