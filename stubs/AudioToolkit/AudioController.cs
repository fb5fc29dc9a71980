// Stand-in for the audio toolkit's AudioController and AudioObject: no sound, just the volume and play state kept.
using UnityEngine;

public static class AudioController
{
	static float globalVolume = 1f;

	static AudioController() { EngineHost.OnReset += () => globalVolume = 1f; }

	public static void SetGlobalVolume(float volume) { globalVolume = volume; }
}

/// <summary>One sound being played; it plays until stopped.</summary>
public class AudioObject : MonoBehaviour
{
	bool playing = true;

	public bool IsPlaying() { return playing; }

	public void Stop() { playing = false; }
}
