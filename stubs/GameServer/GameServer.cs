// Stand-in for the game's settings server behind ServerStats: it sends no settings unless a test's
// own call gives it some, so every key takes the caller's default.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameServer
{
	static readonly Dictionary<string, string> settings = new Dictionary<string, string>();
	static readonly List<Action<Dictionary<string, string>>> listeners = new List<Action<Dictionary<string, string>>>();

	static GameServer() { EngineHost.OnReset += () => { settings.Clear(); listeners.Clear(); }; }

	/// <summary>The handler gets the settings now, and again each time they change.</summary>
	public static void RequestSettings(Action<Dictionary<string, string>> received)
	{
		listeners.Add(received);
		received(new Dictionary<string, string>(settings));
	}

	/// <summary>For a test: the server sends these settings.</summary>
	public static void SendSettings(Dictionary<string, string> values)
	{
		foreach (KeyValuePair<string, string> p in values) settings[p.Key] = p.Value;
		foreach (Action<Dictionary<string, string>> listener in listeners.ToArray()) listener(new Dictionary<string, string>(settings));
	}
}
