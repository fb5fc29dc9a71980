using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's texts by key, read once from Resources/Language.txt beside the program: one
/// key=value line each, with \n for a line break and {0}, {1} where the caller formats them in.
/// </summary>
public class Language
{
	static Dictionary<string, string> texts;

	static Dictionary<string, string> Texts
	{
		get
		{
			if (texts == null)
			{
				texts = new Dictionary<string, string>();
				foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "Resources", "Language.txt")))
				{
					int split = line.IndexOf('=');
					if (split > 0)
					{
						texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
					}
				}
			}
			return texts;
		}
	}

	public static bool ContainsKey(string key)
	{
		return key != null && Texts.ContainsKey(key);
	}

	/// <summary>
	/// A missing key gives the key itself, so the gap shows on screen, and a warning. An empty key
	/// (no text wanted) gives itself quietly.
	/// </summary>
	public static string Get(string key)
	{
		string text;
		if (string.IsNullOrEmpty(key))
		{
			return key;
		}
		if (Texts.TryGetValue(key, out text))
		{
			return text;
		}
		Debug.LogWarning("Language: no text for key " + key);
		return key;
	}
}
