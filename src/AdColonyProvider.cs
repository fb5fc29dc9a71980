/*
 * Adapts the AdColony video SDK to the AdvertProvider interface. Awake maps game location names to
 * zone IDs and configures the SDK with every mapped zone, and the availability and show methods
 * translate a location to its zone first. Showing never calls the SDK directly: it records what is
 * pending in showing, showingLocation and showingV4VC, then PauseGame tweens PauseTween to zero,
 * and the setter starts the AdColony ad when the fade reaches zero. SDK callbacks, subscribed in
 * OnEnable, tween the game back, credit rewards into V4VCRewards and call the caller's callback,
 * while IsShowing reports Showing until VideoFinished clears the pending type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Full screen advertising.
/// </summary>
public class AdColonyProvider : AdvertProvider
{
    private const string appID = "YOUR_ADCOLONY_APP_ID";

    /// <summary>
    /// Keys are game location names and values are zone IDs; ConvertLocationToZoneID returns an
    /// empty string for any location not added in Awake.
    /// </summary>
    private Dictionary<string, string> nameToID = new Dictionary<string, string>();

	public void Awake()
	{	
		nameToID.Add("SBC07A160007F7F6400000014", "YOUR_ADCOLONY_ZONE_ID_1"); // Show_VideoAndEarnCoins
		nameToID.Add("EarnCoinsInShop", "YOUR_ADCOLONY_ZONE_ID_2");
		nameToID.Add("DailyAward", "YOUR_ADCOLONY_ZONE_ID_3");
	    
        // Copying the values into an array hands every mapped zone to Configure in one call; a
        // duplicate key in the Add calls above would throw before this point.
        string[] zoneIds = new string[nameToID.Values.Count];
        nameToID.Values.CopyTo(zoneIds, 0);

        AdColony.Configure("1.0", appID, zoneIds);
	}

    void OnEnable()
    {
        // Subscribing on enable and unsubscribing in OnDisable keeps the static SDK events from
        // calling into a disabled or destroyed component.
        AdColony.OnVideoFinished += this.VideoFinished;
        AdColony.OnV4VCResult += this.V4VCResult;
    }

    void OnDisable()
    {
        AdColony.OnVideoFinished -= this.VideoFinished;
        AdColony.OnV4VCResult -= this.V4VCResult;
    }

    private void VideoFinished()
    {
        Debug.Log("AdColony VideoFinished");
        
        // Tweens PauseTween back to 1, which restores the global volume and calls StopAllSound
        // with false.
        PauseGame(false);
		
		// A plain video shown in place of a reward video still grants a reward of 1, so ShowV4VC
		// callers that allow the fallback are credited either way; real V4VC plays are credited in
		// V4VCResult instead.
		if(showing == AddTypes.VideoSimulateV4VC)
		{
			AddReward(showingLocation, 1);
		}

        showing = AddTypes.None;
    }

    private void V4VCResult(bool success, string location, int amount)
    {
        Debug.Log("AdColony V4VCResult " + success + " " + location + " " + amount);

        lastShowState = success ? Advertising.States.FinshedOK : Advertising.States.FinshedNotOK;

        // A failed view still records the location in V4VCRewards with 0 added, and the callback
        // receives false.
        AddReward(showingLocation, success ? amount : 0);

        UtilsMonoSingleton<Advertising>.Instance.AdvertClosed(success ? Advertising.CloseReasons.WatchedOK : Advertising.CloseReasons.WatchedNotOK);
    }

    void AddReward(string location, int amount)
    {
		// The callback is told success only for a positive amount; it is not cleared here, so it
		// stays set until the next ShowV4VC replaces it.
		if(callback != null)
		{
			callback(userData, amount > 0);
		}

		// Rewards accumulate per location: two grants of 5 at the same location make GetReward
		// return 10.
		if(V4VCRewards.ContainsKey(location))
		{
			V4VCRewards[location] +=amount; 
		}
		else
		{
			V4VCRewards.Add(location, amount);
		}
    }

    string ConvertLocationToZoneID(string location)
    {				
        // Null or empty locations become "Default", which Awake does not map, so they resolve to
        // an empty string.
        EnsureLocationValid(ref location);

        if (!nameToID.ContainsKey(location))
        {
            return string.Empty;
        }
        return nameToID[location];
    }

    public override int idBit() { return 1; }
    public override string Name() { return "AdColony"; }
	public static AdColonyProvider StartUp()
	{
		GameObject go = new GameObject("AdColonyProvider");
		AdColonyProvider result = go.AddComponent(typeof(AdColonyProvider)) as AdColonyProvider;
		GameObject.DontDestroyOnLoad(go);
		return result;
	}

    /// <summary>
    /// Returns the reward one view at this location would pay, or 0 when nothing suitable is ready;
    /// a negative V4VC amount counts as 1. Example with a V4VC amount of 5 and a video ready:
    /// expectedReward 5 returns 5; expectedReward 1 with alsoTryNonV4VC makes v 1 and returns 1;
    /// expectedReward 3 also sets v to 1, which does not match, so it returns 0.
    /// </summary>
    public override int IsV4VCAvailiable(string location, bool alsoTryNonV4VC, int expectedReward)
    {
        string id = ConvertLocationToZoneID(location);

        if (id.Length == 0)
        {
            return 0;
        }

        int v = 0;

		bool isV4 = AdColony.IsV4VCAvailable(id);

		if (isV4)
		{
			v = AdColony.GetV4VCAmount(id);
			if(v<0)
			{
				v = 1;
			}
		}

        if (expectedReward != 0 && v != expectedReward && alsoTryNonV4VC && AdColony.IsVideoAvailable(id))
        {
            v = 1;
        }
		
        if(expectedReward == 0 || expectedReward == v) 
		{
			return v;
		}
		return 0;
    }
    
    Advertising.V4VCCallBack callback;
    object userData;
	
	bool showingV4VC;

    public override void ShowV4VC(string location, bool alsoTryNonV4VC, int expectedReward, Advertising.V4VCCallBack callback, object userData)
    {
        // The two-argument overload passes expectedReward 0, so this only asks whether anything is
        // available; the exact reward is checked in the branches below.
        if (IsV4VCAvailiable(location, alsoTryNonV4VC) == 0)
        {
            return;
        }

        // Stored for AddReward, which invokes the callback when a result arrives.
        this.callback = callback;
        this.userData = userData;
        string id = ConvertLocationToZoneID(location);
		
		// A real V4VC play is preferred; a plain video is used only when the expected reward is 0
		// or 1, matching the reward of 1 that VideoFinished grants for it.
		if (AdColony.IsV4VCAvailable(id) && (expectedReward == 0 || AdColony.GetV4VCAmount(id) == expectedReward))
		{
			showing = AddTypes.V4VC;
			showingLocation = location;
			showingV4VC = true;
			PauseGame(true);
		}
        else if (alsoTryNonV4VC && (expectedReward == 0 || expectedReward == 1) && AdColony.IsVideoAvailable(id))
        {
            showing = AddTypes.VideoSimulateV4VC;
            showingLocation = location;
            showingV4VC = false;
            PauseGame(true);
        }
    }

    /// <summary>
    /// 1 means normal volume and 0 fully paused; PauseGame's tween refers to the property by its
    /// string name, so renaming PauseTween breaks the tween.
    /// </summary>
    float pauseTween = 1.0f;
    /// <summary>
    /// The setter acts at the ends of the fade. Reaching 0 stops all sound and starts the pending
    /// AdColony ad for showingLocation, and moving away from 0 calls StopAllSound with false. Every
    /// change is also applied as the global volume, so the audio fades over the 0.25 second tween.
    /// </summary>
    public float PauseTween
    {
        get
        {
            return pauseTween;
        }
        set
        {
            if (value != pauseTween)
            {
                if (value == 0.0f)
                {
                    UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopAllSound(true);
                    
                    string id = ConvertLocationToZoneID(showingLocation);
                    if (showingV4VC)
                    {
                        AdColony.ShowV4VC(false, id);
                    }
                    else
                    {
                        AdColony.ShowVideoAd(id);
                    }
                }
                else if (pauseTween == 0.0f)
                {
                    UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopAllSound(false);
                }

                pauseTween = value;
                AudioController.SetGlobalVolume(pauseTween);
            }
        }
    }

    public void PauseGame(bool pause)
    {
        if (pause)
        {
            // TimeScaleIndependentUpdate keeps the fade running even when the game's time scale is
            // zero.
            Go.to(this, 0.25f, new GoTweenConfig().floatProp("PauseTween", 0.0f, false).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        }
        else
        {
            Go.to(this, 0.25f, new GoTweenConfig().floatProp("PauseTween", 1.0f, false).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        }
    }

    /// <summary>
    /// While an ad is pending or playing this reports Showing; otherwise it returns the outcome of
    /// the last V4VC result, which Show resets to None for plain full-screen videos.
    /// </summary>
    public override Advertising.States IsShowing()
    {
		Advertising.States result = Advertising.States.Showing;
		if(showing == AddTypes.None)
		{
			result = lastShowState;
		}
        return result;
    }


    string showingLocation = string.Empty;
    
    private enum AddTypes
    {
        None,
        V4VC,
        VideoSimulateV4VC,
        Video,
    }
    
	private Dictionary<string, int> V4VCRewards = new Dictionary<string, int>();
	
    AddTypes showing = AddTypes.None;
	
	Advertising.States lastShowState = Advertising.States.None;
	
	public int GetReward(string location)
	{
		if(V4VCRewards.ContainsKey(location))
		{
			return V4VCRewards[location];
		}
		return 0;
	}

    public override bool HasPayPerView()
    {
        return true;
    }

    public override bool IsAvailiable(Advertising.AdvertTypes type, string location)
    {
        // An unmapped location returns false before the type is checked, and only FullScreen can
        // return true in this override.
        location = ConvertLocationToZoneID(location);

        if (location.Length == 0)
        {
            return false;
        }

        switch (type)
        {
            case Advertising.AdvertTypes.FullScreen: return AdColony.IsVideoAvailable(location);
        }

        return false;
    }

    public override void Show(Advertising.AdvertTypes type, string location)
    {
        switch (type)
        {
            case Advertising.AdvertTypes.FullScreen:
                if (!IsAvailiable(type, location))
                {
                    return;
                }

                // Full-screen ads use the same pause-then-play path as V4VC, with showingV4VC
                // false so the PauseTween setter calls ShowVideoAd.
                showingLocation = location;
				lastShowState = Advertising.States.None;
                showing = AddTypes.Video;
                showingV4VC = false;
                PauseGame(true);
                break;
        }
    }
}
