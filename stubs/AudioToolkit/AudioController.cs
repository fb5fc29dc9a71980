// Stand-in for the audio toolkit's AudioController and AudioObject: no sound, just the global volume
// and each category's volume and each sound's play state kept.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	static float globalVolume = 1f;
	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	static AudioController() { EngineHost.OnReset += () => { globalVolume = 1f; categoryVolumes.Clear(); }; }

	public static void SetGlobalVolume(float volume) { globalVolume = volume; }
	public static float GetGlobalVolume() { return globalVolume; }
	public static void SetCategoryVolume(string category, float volume) { categoryVolumes[category] = volume; }
	/// <summary>A category not set plays at full volume.</summary>
	public static float GetCategoryVolume(string category) { float v; return categoryVolumes.TryGetValue(category, out v) ? v : 1f; }

	/// <summary>Plays a sound by its id, under parent if given; it plays until stopped.</summary>
	public static AudioObject Play(string audioID, float volume, Transform parent)
	{
		GameObject go = new GameObject("AudioObject " + audioID);
		if (parent != null) go.transform.parent = parent;
		AudioObject audio = go.AddComponent<AudioObject>();
		audio.audioID = audioID;
		audio.volume = volume;
		return audio;
	}
	public static AudioObject PlayMusic(string audioID)
	{
		AudioObject music = Play(audioID, 1f, null);
		Object.DontDestroyOnLoad(music.gameObject);
		return music;
	}
}

/// <summary>One sound being played; it plays until stopped.</summary>
public class AudioObject : MonoBehaviour
{
	public string audioID;
	public float volume = 1f;
	bool playing = true;

	public bool IsPlaying() { return playing && this; }

	public void Stop()
	{
		playing = false;
		Destroy(gameObject);
	}
}
