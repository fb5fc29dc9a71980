/*
 * Thin static wrappers over the engine's PlayerPrefs, through which fuel use, rotation control,
 * level progress, challenge awards and stunt unlocks are saved under string keys; each getter
 * returns its default when the key was never set.
 */
using UnityEngine;

/// <summary>
/// The game's saved preferences, kept by the engine's PlayerPrefs so they outlive the program.
/// </summary>
public class TDPlayerPrefs
{
	public static int GetInt(string key)
	{
		// An unset key reads as 0, so a flag saved as 1 reads false until it is set.
		return PlayerPrefs.GetInt(key, 0);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}
}
