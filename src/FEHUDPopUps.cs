using UnityEngine;

public class FEHUDPopUps : MonoBehaviour
{
	/// <summary>
	/// A coin price in coins2 at the server's rate of coins per coin2, rounded up; 0 while the
	/// server sets no rate, and the price stays in coins.
	/// </summary>
	public static int ConvertToCoins2(int coins)
	{
		int rate = ServerStats.GetInt("CoinsPerCoin2", 0);
		return rate > 0 ? (coins + rate - 1) / rate : 0;
	}
}
