using UnityEngine;

/// <summary>
/// The power-ups: their icons, costs and the player level that unlocks each. How many of each the
/// player owns is kept in saved preferences.
/// </summary>
public class TFPowerUpManager : UtilsMonoSceneSingleton<TFPowerUpManager>
{
	// One entry per type, in the order of TFPowerUpBase.powerUpType.
	public TDBitmap[] bitmaps = new TDBitmap[(int)TFPowerUpBase.powerUpType.max];
	public int[] costs = new int[] { 50, 50, 100, 100 };
	public int[] unlockLevels = new int[] { 1, 2, 3, 4 };

	static string GetOwnedKey(TFPowerUpBase.powerUpType type)
	{
		return "PowerUpsOwned_" + type;
	}

	public TDBitmap GetBitmap(TFPowerUpBase.powerUpType type)
	{
		return bitmaps[(int)type];
	}

	public int GetCost(TFPowerUpBase.powerUpType type)
	{
		return costs[(int)type];
	}

	public int GetNumPowerUpsOwned(TFPowerUpBase.powerUpType type)
	{
		return TDPlayerPrefs.GetInt(GetOwnedKey(type), 0);
	}

	/// <summary>
	/// Locked until the player reaches the type's level.
	/// </summary>
	public bool GetIsPowerUpLocked(TFPowerUpBase.powerUpType type)
	{
		return FEXPBar.GetPlayerLevel() < unlockLevels[(int)type];
	}

	/// <summary>
	/// Of use when the player owns one or has the coins for one.
	/// </summary>
	public bool GetIsPowerUpOfUse(TFPowerUpBase.powerUpType type)
	{
		return GetNumPowerUpsOwned(type) > 0 || FEInfoBar.GetCoins() >= GetCost(type);
	}

	public void RewardPowerUps(TFPowerUpBase.powerUpType type, int num)
	{
		TDPlayerPrefs.SetInt(GetOwnedKey(type), GetNumPowerUpsOwned(type) + num);
	}
}
