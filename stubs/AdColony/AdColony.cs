// Stand-in for the AdColony video ad service: configured zones have ads, and a shown ad reports back on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	/// <summary>What a rewarded (V4VC) view of any zone pays.</summary>
	const int Reward = 1;
	static readonly List<string> zones = new List<string>();

	public static event Action OnVideoFinished;
	/// <summary>success, zone id, amount.</summary>
	public static event Action<bool, string, int> OnV4VCResult;

	static AdColony()
	{
		EngineHost.OnReset += () => { zones.Clear(); OnVideoFinished = null; OnV4VCResult = null; };
	}

	public static void Configure(string appVersion, string appId, params string[] zoneIds) { zones.AddRange(zoneIds); }

	public static bool IsVideoAvailable(string zoneId) { return zones.Contains(zoneId); }
	public static bool IsV4VCAvailable(string zoneId) { return zones.Contains(zoneId); }
	public static int GetV4VCAmount(string zoneId) { return zones.Contains(zoneId) ? Reward : 0; }

	public static void ShowVideoAd(string zoneId) { Show(zoneId, false); }
	public static void ShowV4VC(bool showPopup, string zoneId) { Show(zoneId, true); }

	static void Show(string zoneId, bool rewarded)
	{
		if (!zones.Contains(zoneId)) return;
		GameObject go = new GameObject("AdColonyVideo");
		UnityEngine.Object.DontDestroyOnLoad(go);
		AdColonyVideo video = go.AddComponent<AdColonyVideo>();
		video.zoneId = zoneId;
		video.rewarded = rewarded;
	}

	/// <summary>The ad on screen: it has been watched by its first Update.</summary>
	class AdColonyVideo : MonoBehaviour
	{
		public string zoneId;
		public bool rewarded;

		void Update()
		{
			Destroy(gameObject);
			if (OnVideoFinished != null) OnVideoFinished();
			if (rewarded && OnV4VCResult != null) OnV4VCResult(true, zoneId, Reward);
		}
	}
}
