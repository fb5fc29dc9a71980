using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the front end's sounds and music, score loops and in-game sounds through the audio
/// toolkit, and keeps a saved volume for each volume id (the audio toolkit's categories).
/// </summary>
public class TFSoundMgr : UtilsMonoSceneSingleton<TFSoundMgr>
{
	public int maxVolume = 10;

	private AudioObject music;
	private string musicID;
	private bool stopped = false;
	private List<AudioObject> feSounds = new List<AudioObject>();
	private List<AudioObject> inGameSounds = new List<AudioObject>();

	public int GetVolume(string volumeID)
	{
		return TDPlayerPrefs.GetInt("Volume_" + volumeID, maxVolume);
	}

	public void SetVolume(string volumeID, int volume)
	{
		TDPlayerPrefs.SetInt("Volume_" + volumeID, volume);
		AudioController.SetCategoryVolume(volumeID, volume / (float)maxVolume);
	}

	/// <summary>
	/// The listener's camera; not kept, as no sound here is placed by it.
	/// </summary>
	public void SetCamera(Camera camera)
	{
	}

	/// <summary>
	/// Nothing plays while all sound is stopped; the caller gets null then.
	/// </summary>
	public AudioObject PlayFESound(string id)
	{
		return PlayFESound(id, 1.0f, 1.0f);
	}

	public AudioObject PlayFESound(string id, float volume, float pitch)
	{
		return Play(feSounds, id, volume, null);
	}

	public void PlayBtnAccept()
	{
		PlayFESound("ButtonAccept");
	}

	public void PlayBtnClick()
	{
		PlayFESound("ButtonClick");
	}

	public void PlayBtnError()
	{
		PlayFESound("ButtonError");
	}

	/// <summary>
	/// A looping count sound that stops after duration seconds.
	/// </summary>
	public void PlayFEScoreLoop(string id, float duration)
	{
		AudioObject loop = PlayFESound(id);
		if (loop != null) {
			StartCoroutine(StopAfter(loop, duration));
		}
	}

	IEnumerator StopAfter(AudioObject sound, float duration)
	{
		yield return new WaitForSeconds(duration);
		if (sound) {
			sound.Stop();
		}
	}

	/// <summary>
	/// The same music already playing carries on unless restart is set.
	/// </summary>
	public void PlayMusic(string id, bool restart)
	{
		if (!restart && id == musicID && music) {
			return;
		}
		if (music) {
			music.Stop();
		}
		musicID = id;
		music = stopped ? null : AudioController.PlayMusic(id);
	}

	/// <summary>
	/// An in-game sound, played at (and, when attach is set, under) the transform.
	/// </summary>
	public AudioObject PlaySound(string id, Transform parent, bool attach, float volume, float pitch)
	{
		return Play(inGameSounds, id, volume, attach ? parent : null);
	}

	private AudioObject Play(List<AudioObject> list, string id, float volume, Transform parent)
	{
		if (stopped) {
			return null;
		}
		list.RemoveAll(s => !s);
		AudioObject sound = AudioController.Play(id, volume, parent);
		list.Add(sound);
		return sound;
	}

	/// <summary>
	/// stop silences every sound and the music until StopAllSound(false) brings the music back.
	/// </summary>
	public void StopAllSound(bool stop)
	{
		stopped = stop;
		if (stop) {
			StopAll(feSounds);
			StopAll(inGameSounds);
			if (music) {
				music.Stop();
			}
			music = null;
		}
		else if (musicID != null && !music) {
			music = AudioController.PlayMusic(musicID);
		}
	}

	public void StopInGameSounds()
	{
		StopAll(inGameSounds);
	}

	/// <summary>
	/// Front-end sounds of the screen being left stop.
	/// </summary>
	public void ChangeScreen()
	{
		StopAll(feSounds);
	}

	private static void StopAll(List<AudioObject> list)
	{
		foreach (AudioObject sound in list) {
			if (sound) {
				sound.Stop();
			}
		}
		list.Clear();
	}
}
