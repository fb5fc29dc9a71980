/*
 * Writes analytics events only to the debug log, one line each; BuyUnlockAllStunts logs "Metric
 * BuyUnlockAllStunts Stunts=1".
 */
using UnityEngine;

/// <summary>
/// Analytics events, logged.
/// </summary>
public static class TFMetrics
{
	public static void LogEvent(string eventName, bool timed, string parameter, int value)
	{
		Debug.Log("Metric " + eventName + (timed ? " (timed)" : "") + " " + parameter + "=" + value);
	}

	public static void BuyUnlockAllStunts()
	{
		LogEvent("BuyUnlockAllStunts", false, "Stunts", 1);
	}
}
