using UnityEngine;

/// <summary>
/// The stunts the rider can learn, each in two stages (single and double). A stage can be bought
/// in the shop once the player reaches its level; bought stages and the flips (rotations) are kept
/// in saved preferences. The player's level is the highest one StuntUnlocked has been told of.
/// </summary>
public class TFStunts
{
	public enum Stunts
	{
		NoHander,
		NoFooter,
		Superman,
		HeelClicker,
		max
	}

	public class StuntDef
	{
		public Stunts stunt;
		public int stage;
		public TFBikeRotation.RotationType rotation;

		public StuntDef(Stunts stunt, int stage, TFBikeRotation.RotationType rotation)
		{
			this.stunt = stunt;
			this.stage = stage;
			this.rotation = rotation;
		}
	}

	// The player level each stunt's stage 1 and stage 2 need.
	static int[,] levelNeeded = { { 2, 6 }, { 3, 8 }, { 4, 10 }, { 5, 12 } };

	public static string GetStuntKey(Stunts stunt, int stage)
	{
		return "Stunt_" + stunt + "_" + stage;
	}

	public static string GetStuntString(Stunts stunt, bool isDouble)
	{
		string name = Language.Get("Stunt_" + stunt);
		return isDouble ? string.Format(Language.Get("Stunt_Double"), name) : name;
	}

	public static int GetLevelNeededForStunt(Stunts stunt, int stage)
	{
		return levelNeeded[(int)stunt, stage - 1];
	}

	public static bool IsStuntUnlocked(Stunts stunt, int stage)
	{
		return TDPlayerPrefs.GetInt(GetStuntKey(stunt, stage), 0) != 0;
	}

	/// <summary>
	/// Not yet bought, and the player has reached its level.
	/// </summary>
	public static bool IsStuntAvailableForPurchase(Stunts stunt, int stage)
	{
		return !IsStuntUnlocked(stunt, stage) && TDPlayerPrefs.GetInt("Stunt_PlayerLevel", 1) >= GetLevelNeededForStunt(stunt, stage);
	}

	/// <summary>
	/// The player has reached level: true, with the stunt and stage, when one becomes available at
	/// it.
	/// </summary>
	public static bool StuntUnlocked(int level, out Stunts stunt, out int stage)
	{
		TDPlayerPrefs.SetInt("Stunt_PlayerLevel", Mathf.Max(level, TDPlayerPrefs.GetInt("Stunt_PlayerLevel", 1)));
		for (int i = 0; i < (int)Stunts.max; i++)
		{
			for (stage = 1; stage <= 2; stage++)
			{
				if (levelNeeded[i, stage - 1] == level)
				{
					stunt = (Stunts)i;
					return true;
				}
			}
		}
		stunt = Stunts.max;
		stage = 0;
		return false;
	}

	public static bool IsRotationUnlocked(TFBikeRotation.RotationType rotation)
	{
		return TDPlayerPrefs.GetInt("Stunt_" + rotation, 0) != 0;
	}

	public static void UnlockRotation(TFBikeRotation.RotationType rotation)
	{
		TDPlayerPrefs.SetInt("Stunt_" + rotation, 1);
	}

	public static void UnlockAll()
	{
		for (int i = 0; i < (int)Stunts.max; i++)
		{
			TDPlayerPrefs.SetInt(GetStuntKey((Stunts)i, 1), 1);
			TDPlayerPrefs.SetInt(GetStuntKey((Stunts)i, 2), 1);
		}
		UnlockRotation(TFBikeRotation.RotationType.backward);
		UnlockRotation(TFBikeRotation.RotationType.forward);
	}
}
