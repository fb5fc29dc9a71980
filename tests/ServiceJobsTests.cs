/*
 * Xunit tests that drive the game's services through EngineHost: each builds objects with Make,
 * steps frames, feeds pointer, key or alert input, then checks sound volume, adverts, in-app
 * purchase, achievements and the quit prompt. Sounds builds the sound manager alone. The advert
 * and quit tests call it before PhiGame.Init, and that order holds in every such test.
 * EngineHost.Reset stands for a restart, so anything asserted after it must have been saved
 * through TDPlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServiceJobsTests : GameTest
{
	/// <summary>
	/// Builds only a "Sound" object holding TFSoundMgr, for tests that need no slider or other
	/// scene objects.
	/// </summary>
	static void Sounds() { EngineHost.Build(() => Make("Sound", null, typeof(TFSoundMgr))); }

	[Fact]
	public void VolumeSliderSetsAndSavesTheVolume()
	{
		FESliderBar slider = null;
		EngineHost.Build(() => {
			Gui();
			Make("Sound", null, typeof(TFSoundMgr));
			GameObject option = Make("MusicVolume", null, typeof(BoxCollider), typeof(FESliderBar));
			// The x scale stretches the slider's collider to four world units wide, so a
			// horizontal drag stays on it.
			option.transform.localScale = new Vector3(4f, 1f, 1f);
			option.AddComponent<FEVolumeOption>().volumeID = "Music";
			slider = option.GetComponent<FESliderBar>();
			slider.Max = 10f;
		});
		// The slider is expected to start full, at its Max of 10.
		Assert.Equal(10f, slider.CurrentValue);
		// Presses at the screen centre, where the slider sits, and steps two frames so the press
		// registers before the pointer moves.
		EngineHost.SetPointer(new Vector2(480f, 320f), true);
		EngineHost.Step(2);
		// Drags 51.2 pixels left while still pressed. The assertions below expect this to leave
		// the music volume at 3 of 10.
		EngineHost.SetPointer(new Vector2(480f - 51.2f, 320f), true);
		EngineHost.Step(2);
		EngineHost.SetPointer(new Vector2(480f - 51.2f, 320f), false);
		EngineHost.Step(2);
		// The volume is read only after the release. The manager holds 3, and the audio category
		// receives it as a fraction, 3 / 10 = 0.3.
		Assert.Equal(3, TFSoundMgr.Instance.GetVolume("Music"));
		Assert.Equal(0.3f, AudioController.GetCategoryVolume("Music"));
		EngineHost.Reset();
		// The default of 10 would come back if nothing had been saved, so reading 3 here proves
		// the slider stored the value.
		Assert.Equal(3, TDPlayerPrefs.GetInt("Volume_Music", 10));
	}

	[Fact]
	public void RewardedVideoFadesTheGameOutAndBackAndPaysTheReward()
	{
		Sounds();
		PhiGame.Init();
		List<string> answers = new List<string>();
		List<float> volumes = new List<float>();
		Assert.Equal(1, Advertising.Instance.IsV4VCAvailiable("DailyAward", false));
		Advertising.Instance.ShowV4VC("DailyAward", false, (data, ok) => answers.Add(data + " " + ok), "daily");
		// Samples the global volume on each of 30 frames. The video must fade the game fully out
		// (0 appears) and back to 1 by the last frame.
		for (int i = 0; i < 30; i++) { EngineHost.Step(); volumes.Add(AudioController.GetGlobalVolume()); }
		Assert.Contains(0f, volumes);
		Assert.Equal(1f, volumes[volumes.Count - 1]);
		// The callback runs once, with the data "daily" passed to ShowV4VC and true for a finished
		// video.
		Assert.Equal(new[] { "daily True" }, answers);
		Assert.Equal(1, Object.FindObjectOfType<AdColonyProvider>().GetReward("DailyAward"));
		Assert.Equal(Advertising.States.FinshedOK, Advertising.Instance.IsShowing());
	}

	[Fact]
	public void FullScreenAdvertShowsWhenOneIsAvailableUntilNoAdvertsIsBought()
	{
		Sounds();
		PhiGame.Init();
		IAPItem noAdverts = IAPItem.Catalogue().Find(i => i.Item == IAPItem.Items.NoAdverts);
		// The store does not pay yet, so this purchase is cancelled and full-screen adverts still
		// show below.
		noAdverts.Purchase((ok, message, item) => { });
		Assert.False(Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.FullScreen, "Nowhere"));
		Advertising.Instance.Show(Advertising.AdvertTypes.FullScreen, "EarnCoinsInShop");
		Assert.Equal(Advertising.States.Showing, Advertising.Instance.IsShowing());
		// Thirty frames are enough for the advert to finish, log its end and drop the state back
		// to None.
		EngineHost.Step(30);
		Assert.Contains("AdColony VideoFinished", EngineHost.Logs);
		Assert.Equal(Advertising.States.None, Advertising.Instance.IsShowing());

		// Bought from a paying store: no full-screen advert, while rewarded videos stay.
		Billing.SetPays(true);
		// The earlier cancelled purchase left the item purchasable, so it is bought again here.
		noAdverts.Purchase((ok, message, item) => { });
		Advertising.Instance.Show(Advertising.AdvertTypes.FullScreen, "EarnCoinsInShop");
		Assert.Equal(Advertising.States.None, Advertising.Instance.IsShowing());
		Assert.Equal(1, Advertising.Instance.IsV4VCAvailiable("EarnCoinsInShop", false));
	}

	[Fact]
	public void AchievementProgressReachesTheServicesAndAFullOneUnlocks()
	{
		TFAchievement achievement = null;
		EngineHost.Build(() => {
			achievement = Make("Loop").AddComponent<TFAchievement>();
			achievement.id = 7;
			achievement.googlePlayID = "gp7";
			achievement.facebookID = "fb7";
			achievement.heyZapGoogleID = "hz7";
		});
		PhiGame.Init();
		// Half progress reaches Google Play as 0.5. HeyZap receives nothing until the unlock, and
		// the unlock sends 1.
		achievement.UpdatePercent(50f);
		TFAchievementManager.Unlock(7);
		Assert.Equal(new[] { "achievement gp7 0.5", "achievement gp7 1" }, GooglePlayGames.sent);
		Assert.Equal(new[] { "achievement hz7" }, HeyZap.sent);
		// Facebook gets a post for the progress and one for the unlock.
		Assert.Equal(2, Facebook.instance.Posted.Count);
		// The scene loaded again: its new achievement takes the id.
		Object.DestroyImmediate(achievement.gameObject);
		EngineHost.Build(() => { achievement = Make("Loop").AddComponent<TFAchievement>(); achievement.id = 7; achievement.googlePlayID = "gp7b"; });
		TFAchievementManager.Unlock(7);
		// Index 2, because the two earlier messages stay in the list.
		Assert.Equal("achievement gp7b 1", GooglePlayGames.sent[2]);
	}

	[Fact]
	public void QuitAsksAndQuitsOnlyOnYes()
	{
		Sounds();
		PhiGame.Init();
		// isGlobal lets Escape reach the button without pressing it.
		EngineHost.Build(() => Make("Quit").AddComponent<FEQuitAppButton>().isGlobal = true);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		// Alerts[0] is the first alert raised, and its element 1 holds the message text.
		Assert.Equal("Do you want to quit the game?", EtceteraAndroid.Alerts[0][1]);
		EtceteraAndroidManager.AnswerAlert("No");
		Assert.False(EngineHost.QuitRequested);
		// While a full-screen advert shows, Escape must not raise a second alert.
		Advertising.Instance.Show(Advertising.AdvertTypes.FullScreen, "EarnCoinsInShop");
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.Single(EtceteraAndroid.Alerts);
		// Lets the advert finish, after which Escape asks again and "Yes" requests the quit.
		EngineHost.Step(30);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		EtceteraAndroidManager.AnswerAlert("Yes");
		Assert.True(EngineHost.QuitRequested);
	}
}
