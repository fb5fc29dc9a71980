/*
 * Drives the series screen, the options and the endless tutorial through built scene objects and
 * simulated taps. Scenes builds the level registry for two series, plus the map, power-up and
 * series screens with their buttons, icons and leaderboard; Options adds the shop, loading,
 * options and tutorial screens. Tests enter through UtilsHistory, record scores in consecutive
 * mode with Play and return with ToSeries. They then check totals, pointer placement, retry costs,
 * quitting, the leaderboard zoom, option effects and tutorial paging. Screen positions follow from
 * unit offsets at 64 pixels a unit around the centre at 480, 320.
 */
using UnityEngine;
using Xunit;

public class SeriesJobsTests : GameTest
{
	const TFLevelManager.AreaType Freestyle = TFLevelManager.AreaType.freestyle;

	/// <summary>
	/// Returns to the series screen after a run and steps the given seconds, which may or may not
	/// be enough for its count-up to finish.
	/// </summary>
	static void ToSeries(float seconds) { UtilsHistory.Instance.GoTo("LevelSelectHUD3"); EngineHost.StepSeconds(seconds); }

	/// <summary>A screen as the scene loader leaves it: hidden until entered.</summary>
	static Transform Screen(string name)
	{
		// Registered as loaded and disabled at start, so the screen stays hidden until history
		// enters it.
		UtilsLoadScene.AddLoadedScene(name);
		UtilsScene scene = Add<UtilsScene>(name);
		scene.startDisabled = true;
		return scene.transform;
	}

	static T Button<T>(string name, Transform parent, float x, float y) where T : Component
	{
		// Each button has a collider so that pointer taps can hit it.
		T button = Make(name, parent, typeof(BoxCollider), typeof(T)).GetComponent<T>();
		button.transform.localPosition = new Vector3(x, y, 0f);
		return button;
	}

	/// <summary>
	/// GUI, sounds, info bar, pop-up, question (answer 1 at the centre, 2 three units right); series
	/// 1, 2 (five freestyle, three endless levels); the map with a series page whose freestyle button
	/// is at the centre; the series screen: quit/back bottom left, play/continue bottom right, five
	/// level icons, and the leaderboard three units up with our avatar and a rival's.
	/// </summary>
	static FESeriesScreen Scenes()
	{
		Make("UI", null, typeof(UIUpdate));
		Question(0f);
		Transform manager = Make("LevelManager", null, typeof(TFLevelManager)).transform;
		for (int s = 1; s <= 2; s++)
		{
			TFLevelSeries series = Add<TFLevelSeries>("Series" + s, manager);
			series.seriesNum = s;
			foreach (TFLevelManager.AreaType type in new[] { Freestyle, TFLevelManager.AreaType.endless })
			{
				TFLevelArea area = Add<TFLevelArea>(type + "Area", series.transform);
				area.areaType = type;
				// Freestyle areas hold five levels and endless areas three, and every level names
				// the "Endless" scene.
				for (int i = 1; i <= (type == Freestyle ? 5 : 3); i++)
					Add<TFLevelDefinition>(type + " " + i, area.transform).levelScene = "Endless";
			}
		}
		FESeriesParent page = Add<FESeriesParent>("SeriesPage", Screen("Map"));
		page.areaButtons.Add(Button<FEAreaButton>("Freestyle", page.transform, 0f, 0f));
		page.areaButtons[0].nameText = Text("Name", page.areaButtons[0].transform);
		Screen("PowerUpSelect");
		Transform root = Screen("LevelSelectHUD3");
		FESeriesScreen screen = root.gameObject.AddComponent<FESeriesScreen>();
		screen.currentLevelPointer = Make("Pointer", root);
		screen.totalScoreText = Text("Total", root);
		screen.TitleText = Text("Title", root);
		screen.retryButton = Make("Retry", root);
		screen.retryCostText = Text("RetryCost", screen.retryButton.transform);
		Make("RetryIcon", screen.retryButton.transform);
		screen.challengesBadge = Add<FEBadge>("Badge", root);
		screen.seriesButtons = new FESeriesScreenButtons[4];
		for (int i = 0; i < 4; i++)
		{
			// Buttons 0 and 1 share the bottom left (-3, -3), screen 288, 128, and buttons 2 and 3
			// share the bottom right, screen 672, 128; each button's action is its index.
			screen.seriesButtons[i] = Button<FESeriesScreenButtons>("Button" + i, root, i < 2 ? -3f : 3f, -3f);
			screen.seriesButtons[i].action = (FESeriesScreenButtons.ButtonAction)i;
		}
		for (int i = 1; i <= 5; i++)
		{
			FESeriesLevelIcon icon = Add<FESeriesLevelIcon>("Level" + i, root);
			icon.level = i;
			// Gives x of -4, -2, 0, 2 and 4 for levels 1 to 5.
			icon.transform.localPosition = new Vector3(2f * i - 6f, 0f, 0f);
			icon.scoreText = Text("Score", icon.transform);
		}
		screen.tourCompletePopUp = Add<FETourCompleted>("TourCompleted");
		screen.tourCompletePopUp.scoreText = Text("Text", screen.tourCompletePopUp.transform);
		FESeriesLeaderboard leaderboard = screen.leaderboard = Add<FESeriesLeaderboard>("Leaderboard", root);
		leaderboard.transform.localPosition = new Vector3(0f, 3f, 0f);
		leaderboard.track = Make("Track", leaderboard.transform).transform;
		leaderboard.ourAvatar = Avatar("Us", leaderboard.track);
		leaderboard.avatars = new[] { Avatar("Rival", leaderboard.track) };
		// A target 10 units wide across the leaderboard, three units up at screen y 512, so a
		// press 2 units right at x 608 lands on it.
		Button<FESeriesLeaderboardTrackButton>("TrackButton", leaderboard.transform, 0f, 0f).GetComponent<BoxCollider>().size = new Vector3(10f, 1f, 1f);
		FESendChallengeScreen challenges = Add<FESendChallengeScreen>("Challenges");
		challenges.titleText = Text("Title", challenges.transform);
		challenges.lines = new[] { Text("Line", challenges.transform) };
		return screen;
	}

	/// <summary>Runs of the series' levels as the game plays them: on at the next level, then scored.</summary>
	static void Play(params int[] scores)
	{
		foreach (int score in scores)
		{
			// Consecutive mode is restarted before each save, and each score lands on the series'
			// next level.
			TFLevelManager.Instance.StartConsecutiveMode(2, Freestyle);
			TFLevelManager.Instance.SaveScore(false, false, score, 0f, 0f);
		}
	}

	static FESeriesScreen Enter()
	{
		FESeriesScreen screen = null;
		EngineHost.Build(() => screen = Scenes());
		EngineHost.Step();
		// Starts on the map, the screen the quit test expects to return to.
		UtilsHistory.Instance.GoTo("Map");
		EngineHost.StepSeconds(1f);
		return screen;
	}

	[Fact]
	public void TheAreaButtonOpensItsSeriesWhichCountsTheTotalUpMovesThePointerOnAndSubmitsIt()
	{
		FESeriesScreen screen = Enter();
		// Unlocking series 2 lets the page, set up as page 2, show "Series 2 Freestyle". Tapping
		// its centre button opens the series screen, and 672, 128 presses play.
		TFLevelManager.Instance.UnlockLevel(2, Freestyle, 1);
		GameObject.Find("SeriesPage").SendMessage("OnSetUpPage", new TFPages.SetupPage { page = 2 });
		Assert.Equal("Series 2 Freestyle", GameObject.Find("Freestyle").GetComponentInChildren<CCText>().Text);
		Tap(480f, 320f);
		Assert.Equal("Series 2", screen.TitleText.Text);
		Tap(672f, 128f);
		Play(1000, 2000, 3000, 4000);
		ToSeries(0.1f);
		// Level 4's score is held back, then counted in while the pointer waits on level 4.
		Assert.Equal("6000", screen.totalScoreText.Text);
		Assert.Equal(GameObject.Find("Level4").transform.localPosition, screen.currentLevelPointer.transform.localPosition);
		Assert.True(GameObject.Find("RetryIcon"));
		EngineHost.StepSeconds(3.1f);
		// 1000 + 2000 + 3000 gives 6000 before, and adding level 4's 4000 gives 10000 after, which
		// is also posted to leaderboard2.
		Assert.Equal("10000", screen.totalScoreText.Text);
		Assert.Equal(10000, DLeaderboard.GetLeaderboard("leaderboard2").GetOurScore());
		Assert.Contains("Post score 10000 to leaderboard", EngineHost.Logs);
		EngineHost.StepSeconds(2f);
		// Two more seconds move the pointer on to level 5.
		Assert.Equal(GameObject.Find("Level5").transform.localPosition, screen.currentLevelPointer.transform.localPosition);
		AssertNoExceptions();
	}

	[Fact]
	public void AfterTheFifthLevelTheTourCompletedShowsTheTotalAndOnlyContinueIsLeft()
	{
		FESeriesScreen screen = Enter();
		Play(1000, 2000, 3000, 4000, 5000);
		// 15000 is the sum of the five scores. The pointer is hidden by a zero scale, and only
		// continue, button 3, stays active.
		ToSeries(4f);
		Assert.Equal("Series complete! Your total: 15000", screen.tourCompletePopUp.scoreText.Text);
		Assert.Equal(LayerMask.NameToLayer("maskPopUp"), screen.tourCompletePopUp.gameObject.layer);
		Assert.Equal(Vector3.zero, screen.currentLevelPointer.transform.localScale);
		Assert.True(screen.seriesButtons[3].gameObject.activeSelf && !screen.seriesButtons[2].gameObject.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void RetryIsFreeAtFirstThenAsksItsRisingCostAndWhenPaidRewindsOneLevel()
	{
		FESeriesScreen screen = Enter();
		UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		FEInfoBar.AwardCoins(100);
		Play(1000);
		ToSeries(1f);
		// After one level the retry is shown with no cost text, so it is free.
		Assert.True(screen.retryButton.activeSelf && !screen.retryCostText.gameObject.activeSelf);
		Tap(672f, 128f);
		Play(2000);
		ToSeries(4f);
		// The second level brings a cost of 30.
		Assert.Contains("30", screen.retryCostText.Text);
		screen.SendMessage("OnRetry", user);
		EngineHost.StepSeconds(1f);
		Assert.Equal(string.Format(Language.Get("Retry1"), screen.retryCostText.Text), FEQuestion.Instance.questionText.Text);
		// Answer 2, three units right of centre, pays: 100 - 30 leaves 70 coins, progress is
		// rewound to 2 and one retry is counted, then the power-up screen opens.
		Tap(672f, 320f);
		EngineHost.StepSeconds(2f);
		Assert.Equal(new[] { 70, 2, 1 }, new[] { FEInfoBar.GetCoins(), TFLevelManager.GetConsecutiveModeProgress(), TFLevelManager.GetConsecutiveModeNumRetries() });
		Assert.Equal("PowerUpSelect", Current());
		Play(2500);
		ToSeries(1f);
		// After the paid retry the next cost is 54.
		Assert.Contains("54", screen.retryCostText.Text);
		AssertNoExceptions();
	}

	[Fact]
	public void QuitAsksAndOnYesEndsTheSeriesAndGoesBack()
	{
		FESeriesScreen screen = Enter();
		Play(1000, 2000);
		ToSeries(4f);
		// Quit sits bottom left at 288, 128; answering 2 at 672, 320 clears the series' progress
		// and total and returns to the map.
		Tap(288f, 128f);
		Assert.Equal(Language.Get("QuitSeriesSure"), FEQuestion.Instance.questionText.Text);
		Tap(672f, 320f);
		EngineHost.StepSeconds(1f);
		Assert.Equal("Map", Current());
		Assert.Equal(new[] { 0, 0 }, new[] { TFLevelManager.GetConsecutiveModeProgress(), TFLevelManager.Instance.GetConsecutiveTotalScore() });
		AssertNoExceptions();
	}

	[Fact]
	public void PressingTheLeaderboardTrackZoomsItAndReleasingOpensTheLeaderboard()
	{
		DLeaderboard.Entry rival = new DLeaderboard.Entry { user = new User(), Score = 5000 };
		rival.user.name = "Rival";
		// The rival's 5000 beats our 3000 from two levels, so its avatar sits further right on the
		// track.
		DLeaderboard.GetLeaderboard("leaderboard2").entries.Add(rival, rival);
		FESeriesScreen screen = Enter();
		Play(1000, 2000);
		ToSeries(4f);
		Transform track = screen.leaderboard.track;
		Assert.True(GameObject.Find("Rival").transform.localPosition.x > GameObject.Find("Us").transform.localPosition.x);
		Pointer(608f, 512f, true);
		Assert.Equal(new Vector3(2f, 2f, 2f), track.localScale);
		// The track is zoomed 2x and shifted by -2, so the pressed point 2 units right stays in
		// place: 2 × 2 - 2 = 2.
		Assert.Equal(-2f, track.localPosition.x, 3);
		Assert.Equal(1f, screen.leaderboard.avatars[0].NameAlpha);
		// The release shrinks the track back and opens the challenge screen as a pop-up that lists
		// the rival with its score.
		Pointer(608f, 512f, false);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Vector3.one, track.localScale);
		FESendChallengeScreen challenges = FESendChallengeScreen.Instance;
		Assert.Equal(LayerMask.NameToLayer("maskPopUp"), challenges.gameObject.layer);
		Assert.Equal(new[] { "Leaderboard", "Rival  5000" }, new[] { challenges.titleText.Text, challenges.lines[0].Text });
		AssertNoExceptions();
	}

	/// <summary>
	/// Bike 0, the shop, the loading screen, the options (reset, unlock, fuel, rotation, tutorial: two
	/// units apart along the middle) and the endless tutorial.
	/// </summary>
	static FETutorialEndless Options()
	{
		TFBikeDefinition bike = Add<TFBikeDefinition>("Bike0", Make("Bikes", null, typeof(TFBikeManager), typeof(TFChallengeMgr)).transform);
		bike.stats = new TFBikeDefinition.BikeStats();
		bike.parts = new TFBikeDefinition.BikePart[0];
		FEShop shop = Screen("Shop").gameObject.AddComponent<FEShop>();
		shop.bikesArea = Add<ShopItemBikesArea>("Bikes", shop.transform);
		shop.bikeItemsParent = shop.bikesArea.gameObject;
		Screen("Loading").gameObject.AddComponent<FELoadingScreen>();
		Transform options = Screen("Options");
		for (int i = 0; i < 5; i++)
		{
			FEOptionButton button = Button<FEOptionButton>("Option" + i, options, 2f * i - 4f, 0f);
			// The options, in the order reset, unlock, fuel, rotation and tutorial, sit at x -4 to
			// 4 units, which is screen 224, 352, 480, 608 and 736.
			button.action = (FEOptionButton.Actions)new[] { 0, 1, 5, 4, 6 }[i];
			Text("Label", button.transform);
		}
		Transform root = Screen("Tutorial");
		FETutorialEndless tutorial = root.gameObject.AddComponent<FETutorialEndless>();
		tutorial.scene = root.GetComponent<UtilsScene>();
		tutorial.backBtn = Make("Back", root);
		tutorial.nextBtn = Make("Next", root);
		tutorial.okayBtn = Make("Okay", root);
		tutorial.riderObject = Make("Rider", root, typeof(PlayMakerFSM));
		tutorial.slamFsm = Add<PlayMakerFSM>("Slam", root);
		tutorial.rotateBtnsFsm = Add<PlayMakerFSM>("RotateButtons", root);
		tutorial.stuntFsm = Add<PlayMakerFSM>("Stunt", root);
		tutorial.fallingParticles = Add<ParticleSystem>("Falling", root);
		return tutorial;
	}

	static string Label(int option) { return GameObject.Find("Option" + option).GetComponentInChildren<CCText>().Text; }

	FETutorialEndless EnterOptions()
	{
		FETutorialEndless tutorial = null;
		// Loading the "Endless" scene that every level names creates an EndlessLevel object
		// carrying UtilsDestroyOnLevelChange.
		EngineHost.RegisterScene("Endless", () => Make("EndlessLevel", null, typeof(UtilsDestroyOnLevelChange)));
		EngineHost.Build(() => { Scenes(); tutorial = Options(); });
		EngineHost.Step();
		UtilsHistory.Instance.GoTo("Options");
		EngineHost.StepSeconds(1f);
		return tutorial;
	}

	[Fact]
	public void OptionButtonsSwitchRotationAndFuelUnlockEverythingAndResetWipesTheSavedState()
	{
		EnterOptions();
		Assert.Equal("Rotation: Swipe", Label(3));
		// 608 toggles rotation to buttons, 480 toggles fuel off, 352 unlocks everything and 224
		// resets.
		Tap(608f, 320f);
		Tap(480f, 320f);
		Assert.True(Label(3) == "Rotation: Button" && TFBikeRotation.GetRotationControl() == TFBikeRotation.RotationControl.Buttons);
		Assert.True(Label(2) == "Fuel: Off" && !TFBikePetrol.UsingFuel());
		Tap(352f, 320f);
		Assert.Equal(new[] { 99999, 750, 25 }, new[] { FEInfoBar.GetCoins(), FEInfoBar.GetCoins2(), TDPlayerPrefs.GetInt("Petrol") });
		Assert.True(TFLevelManager.Instance.IsLevelUnLocked(2, Freestyle, 5) && TFLevelManager.Instance.IsConsecutiveModeUnlocked(2, Freestyle));
		Tap(224f, 320f);
		// Reset zeroes both coin counts and sets BikeCurrent to -1 and Stunt_forward to 1. It also
		// relocks levels, turns fuel back on and clears the current bike.
		Assert.Equal(new[] { 0, 0, -1, 1 }, new[] { FEInfoBar.GetCoins(), FEInfoBar.GetCoins2(), TDPlayerPrefs.GetInt("BikeCurrent"), TDPlayerPrefs.GetInt("Stunt_forward") });
		Assert.True(!TFLevelManager.Instance.IsLevelUnLocked(2, Freestyle, 5) && TFBikePetrol.UsingFuel() && TFBikeManager.Instance.CurrentBike == null);
		AssertNoExceptions();
	}

	[Fact]
	public void TheTutorialButtonShowsTheEndlessTutorialPageByPage()
	{
		FETutorialEndless tutorial = EnterOptions();
		// 736 is the tutorial option. The tutorial opens as a pop-up on its first page, with only
		// Next shown.
		Tap(736f, 320f);
		Assert.Equal(LayerMask.NameToLayer("maskPopUp"), tutorial.gameObject.layer);
		Assert.True(tutorial.slamFsm.gameObject.activeSelf && !tutorial.slamFsm.FsmVariables.GetFsmBool("showBoostTutorial").Value);
		Assert.True(!tutorial.backBtn.activeSelf && tutorial.nextBtn.activeSelf && !tutorial.okayBtn.activeSelf);
		tutorial.SendMessage("OnNext");
		Assert.True(tutorial.slamFsm.FsmVariables.GetFsmBool("showBoostTutorial").Value && tutorial.backBtn.activeSelf);
		// Three pages further on, the stunt FSM replaces the rotate buttons. Two pages after that
		// comes the last page, with Okay instead of Next and the falling particles playing.
		for (int i = 0; i < 3; i++) tutorial.SendMessage("OnNext");
		Assert.True(tutorial.stuntFsm.gameObject.activeSelf && !tutorial.rotateBtnsFsm.gameObject.activeSelf && tutorial.stuntFsm.SentEvents.Contains("GameMgrshowTutorial"));
		for (int i = 0; i < 2; i++) tutorial.SendMessage("OnNext");
		Assert.True(tutorial.okayBtn.activeSelf && !tutorial.nextBtn.activeSelf && tutorial.fallingParticles.isPlaying && tutorial.fallingParticles.gameObject.activeSelf);
		tutorial.SendMessage("OnBack");
		Assert.True(!tutorial.okayBtn.activeSelf && tutorial.nextBtn.activeSelf);
		// Finishing from the options hides the tutorial and stays on the options screen.
		tutorial.SendMessage("OnFinished");
		EngineHost.StepSeconds(1f);
		Assert.Equal(LayerMask.NameToLayer("hidden"), tutorial.gameObject.layer);
		Assert.Equal("Options", Current());
		AssertNoExceptions();
	}

	[Fact]
	public void FinishingTheTutorialFromTheMainMenuStartsAnEndlessLevelOrFirstAsksForABike()
	{
		FETutorialEndless tutorial = EnterOptions();
		TFLevelManager.Instance.UnlockLevel(1, TFLevelManager.AreaType.endless, 1);
		// Shown as if from the main menu. Finishing then loads endless 1 when a bike is current,
		// and asks for a bike when none is.
		tutorial.Display(true);
		EngineHost.StepSeconds(1f);
		tutorial.SendMessage("OnFinished");
		EngineHost.StepSeconds(1f);
		Assert.Equal("Loading", Current());
		Assert.Equal("endless 1", TFLevelManager.Instance.CurrentLevel.name);
		TFBikeManager.Instance.CurrentBike = null;
		tutorial.Display(true);
		EngineHost.StepSeconds(1f);
		tutorial.SendMessage("OnFinished");
		EngineHost.StepSeconds(1f);
		Assert.True(FEQuestion.Instance.IsOpen());
		Assert.Equal(Language.Get("NeedABike"), FEQuestion.Instance.questionText.Text);
		AssertNoExceptions();
	}
}
