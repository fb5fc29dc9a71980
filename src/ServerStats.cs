using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The settings the game's server sends. A key the server did not send takes the caller's default.
/// </summary>
public class ServerStats : UtilsMonoSingleton<ServerStats>
{
	public System.Action serverStatsReceivedEvent = null;

	private static Dictionary<string, string> stats = new Dictionary<string, string>();

	public override void Init()
	{
		GameServer.RequestSettings(Received);
	}

	void Received(Dictionary<string, string> values)
	{
		stats = values;
		if (serverStatsReceivedEvent != null) {
			serverStatsReceivedEvent();
		}
	}

	public static int GetInt(string key, int defaultValue)
	{
		int value;
		return Has(key) && int.TryParse(stats[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static float GetFloat(string key, float defaultValue)
	{
		float value;
		return Has(key) && float.TryParse(stats[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static string GetString(string key, string defaultValue)
	{
		return Has(key) ? stats[key] : defaultValue;
	}

	private static bool Has(string key)
	{
		// Asking for a value makes sure the settings have been requested.
		return Instance != null && stats.ContainsKey(key);
	}
}
