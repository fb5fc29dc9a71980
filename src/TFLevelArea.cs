using UnityEngine;

/// <summary>
/// An area of a series (arena, freestyle, a group …) on its own object under the series. Its
/// levels are the level definitions below it, numbered 1.. in order.
/// </summary>
public class TFLevelArea : MonoBehaviour
{
	public TFLevelManager.AreaType areaType;
	public int[] seriesTargets = new int[3];	// the scores for the bronze, silver and gold medals
	public int[] seriesRewards = new int[3];	// the coins each medal gives

	public int SeriesNum { get; private set; }
	public TFLevelDefinition[] Levels { get; private set; }

	public void Init(int seriesNum)
	{
		SeriesNum = seriesNum;
		Levels = GetComponentsInChildren<TFLevelDefinition>(true);
		for (int i = 0; i < Levels.Length; i++)
		{
			Levels[i].SetPlace(seriesNum, areaType, i + 1);
		}
	}

	public int GetNumLevels()
	{
		return Levels.Length;
	}

	/// <summary>
	/// Null for a number outside 1..GetNumLevels().
	/// </summary>
	public TFLevelDefinition GetLevel(int levelNum)
	{
		return (levelNum >= 1 && levelNum <= Levels.Length) ? Levels[levelNum - 1] : null;
	}

	/// <summary>
	/// The highest-numbered unlocked level, or null when none is unlocked.
	/// </summary>
	public TFLevelDefinition GetLastUnlockedLevel()
	{
		for (int i = Levels.Length - 1; i >= 0; i--)
		{
			if (Levels[i].GetUnlocked())
			{
				return Levels[i];
			}
		}
		return null;
	}

	public int GetNumLevelsCompleted()
	{
		int completed = 0;
		foreach (TFLevelDefinition level in Levels)
		{
			if (level.GetNumStars() > 0)
			{
				completed++;
			}
		}
		return completed;
	}

	public int GetNumLevelStars()
	{
		int stars = 0;
		foreach (TFLevelDefinition level in Levels)
		{
			stars += level.GetNumStars();
		}
		return stars;
	}

	/// <summary>
	/// The fewest stars any one level has: the stars the whole area has earned.
	/// </summary>
	public int GetMinNumLevelStars()
	{
		int stars = Levels.Length > 0 ? 3 : 0;
		foreach (TFLevelDefinition level in Levels)
		{
			stars = Mathf.Min(stars, level.GetNumStars());
		}
		return stars;
	}

	public int GetNumChallenges()
	{
		int challenges = 0;
		foreach (TFLevelDefinition level in Levels)
		{
			challenges += level.challenges.Count;
		}
		return challenges;
	}
}
