using UnityEngine;

/// <summary>
/// The player's figures for the stats screen, read from saved preferences. Names are the language
/// keys "Stat_" and the stat, for example "Stat_Coins".
/// </summary>
public class TFPlayerStats
{
	public enum StatType
	{
		XP,
		Coins,
		Coins2
	}

	public static string GetStatName(StatType type)
	{
		return Language.Get("Stat_" + type);
	}

	public static string GetStatValue(StatType type)
	{
		switch (type)
		{
		case StatType.Coins:
			return FEInfoBar.GetCoins().ToString();
		case StatType.Coins2:
			return FEInfoBar.GetCoins2().ToString();
		default:
			return Mathf.FloorToInt(FEXPBar.GetXP()).ToString();
		}
	}
}
