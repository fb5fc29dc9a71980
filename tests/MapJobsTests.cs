/*
 * Tests the level-select map screen and its neighbours. The map part covers dragging, flinging and
 * pinching the camera within its bounds, and tapping a group tile to zoom onto the level panel.
 * Further tests check how a tile shows its score, medal, challenges and lock, and how locked areas
 * and levels are bought with coins. Others cover the level select screen reopening after a
 * rebuild, the HUD's leaderboard neighbours and the reward hint over questions. BuildMap creates
 * series 1 with three areas and the map screen, and stores the camera, tiles and panel in fields
 * that the taps and asserts use. Screens are created with startDisabled set, and Enter steps a
 * frame, switches to a screen by name through UtilsHistory and steps again.
 */
using UnityEngine;
using Xunit;

public class MapJobsTests : GameTest
{
	const TFLevelManager.AreaType Freestyle = TFLevelManager.AreaType.freestyle, Group1 = TFLevelManager.AreaType.group1, Group2 = TFLevelManager.AreaType.group2;

	/// <summary>
	/// Set by BuildMap or a test's own build and read by the tests afterwards; each test builds its
	/// own scene.
	/// </summary>
	FEQuestion question;
	FEScrollMap map;
	Camera mapCamera;
	FEMapGroup seriesTile, groupTile;
	FELevelGroup panel;

	static TFLevelManager Levels() { return TFLevelManager.Instance; }

	/// <summary>Series 1 with three areas of three levels (scene "Park"), each 200 coins to buy.</summary>
	static void LevelDefinitions()
	{
		// Each level costs 200 coins and uses "AreaLocked" as its locked text. The buying tests
		// expect a question that starts with that text and contains the yellow price.
		TFLevelSeries series = Add<TFLevelSeries>("Series1", Make("LevelManager", null, typeof(TFLevelManager)).transform);
		series.seriesNum = 1;
		foreach (TFLevelManager.AreaType type in new[] { Freestyle, Group1, Group2 })
		{
			TFLevelArea area = Add<TFLevelArea>(type + "Area", series.transform);
			area.areaType = type;
			area.seriesTargets = new[] { 1000, 2000, 3000 };
			for (int i = 1; i <= 3; i++)
			{
				TFLevelDefinition level = Add<TFLevelDefinition>(type + " " + i, area.transform);
				level.levelScene = "Park";
				level.unlockCost = 200;
				level.lockedText = "AreaLocked";
			}
		}
		// Registers the Park scene so that starting a level has a scene to load.
		EngineHost.RegisterScene("Park", () => Make("Park", null, typeof(UtilsDestroyOnLevelChange)));
	}

	static GameObject Screen(string name, params System.Type[] types)
	{
		GameObject screen = Make(name, null, types);
		screen.AddComponent<UtilsScene>().startDisabled = true;
		return screen;
	}

	/// <summary>
	/// Places a tile at height 300 with a 200 by 200 collider, so a tap at its projected centre
	/// hits it. The lock child carries a PlayMakerFSM whose Unlocked and ShowUnlock bools the tests
	/// read.
	/// </summary>
	static FEMapGroup Tile(Transform parent, TFLevelManager.AreaType area, bool wholeSeries, float x)
	{
		FEMapGroup tile = Make(area + "Tile", parent, typeof(BoxCollider), typeof(FEMapGroup)).GetComponent<FEMapGroup>();
		tile.series = 1; tile.area = area; tile.wholeSeries = wholeSeries;
		tile.transform.position = new Vector3(x, 300f, 0f);
		tile.GetComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
		tile.locked = Make("Lock", tile.transform, typeof(PlayMakerFSM));
		tile.newEffect = Make("New", tile.transform);
		tile.score = Text("Score", tile.transform);
		tile.star1 = Add<TDQuad>("Star1", tile.transform);
		tile.star2 = Add<TDQuad>("Star2", tile.transform);
		tile.star3 = Add<TDQuad>("Star3", tile.transform);
		tile.badge = Add<FEBadge>("Badge", tile.transform);
		tile.badge.numberText = Text("Number", tile.badge.transform);
		return tile;
	}

	/// <summary>The map screen: a camera over x 1500..2500, y -500..500, sizes 320..960 (250..1100 under fingers), two tiles, the group panel, the shop button.</summary>
	void BuildMap()
	{
		EngineHost.Build(() => {
			LevelDefinitions();
			Make("UI", null, typeof(UIUpdate));
			question = Question();
			Screen("Loading", typeof(FELoadingScreen));
			FELevelSelectMapScreen screen = Screen("LevelSelectMap", typeof(FELevelSelectMapScreen)).GetComponent<FELevelSelectMapScreen>();
			map = screen.scrollMap = Make("MapCamera", screen.transform, typeof(Camera), typeof(BoxCollider), typeof(FEScrollMap)).GetComponent<FEScrollMap>();
			mapCamera = map.GetComponent<Camera>();
			// The camera starts at its largest size, 960, centred on x 2000, midway between minX
			// and maxX.
			mapCamera.orthographicSize = 960f;
			map.transform.position = new Vector3(2000f, 0f, -10f);
			// Moves the camera's own collider 100 units along its local z.
			map.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 100f);
			map.minX = 1500f; map.maxX = 2500f; map.minY = -500f; map.maxY = 500f;
			map.minSize = 320f; map.maxSize = 960f; map.minDuringDragSize = 250f; map.maxDuringDragSize = 1100f;
			// The series tile sits at x 2300 and the group tile at x 1700. Tapping the group tile
			// centres the camera on (1700, 300).
			seriesTile = Tile(screen.transform, Freestyle, true, 2300f);
			groupTile = Tile(screen.transform, Group2, false, 1700f);
			panel = Make("LevelGroup", screen.transform, typeof(FERemoveScale), typeof(FELevelGroup)).GetComponent<FELevelGroup>();
			panel.mapCamera = mapCamera; panel.scrollMap = map; panel.zOffset = -5f;
			panel.visibilityObject = Make("Panel", panel.transform);
			panel.visibilityObject.SetActive(false);
			panel.stadiumMode = Make("Stadium", panel.visibilityObject.transform);
			panel.multipleLevels = Make("Levels", panel.visibilityObject.transform);
			panel.groupName = Text("GroupName", panel.visibilityObject.transform);
			panel.levelIcons = new FELevelIcon[3];
			for (int i = 0; i < 3; i++)
			{
				FELevelIcon icon = panel.levelIcons[i] = Make("Icon" + i, panel.multipleLevels.transform, typeof(BoxCollider), typeof(FELevelIcon)).GetComponent<FELevelIcon>();
				icon.series = 1; icon.area = Group2; icon.level = i + 1;
				// Icons are spaced 120 units apart around the panel centre: -120, 0 and 120.
				icon.transform.localPosition = new Vector3(120f * (i - 1), 0f, 0f);
				icon.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
				icon.locked = Make("Lock", icon.transform, typeof(PlayMakerFSM));
				icon.levelText = Text("Number", icon.transform);
				// All three star fields share one quad.
				icon.star1 = icon.star2 = icon.star3 = Add<TDQuad>("Star", icon.transform);
			}
			FEMapShopButton shop = screen.shopButton = Add<FEMapShopButton>("ShopButton", screen.transform);
			shop.shopTexts = new[] { Text("Shop", shop.transform) };
			shop.shopQuads = new TDQuad[0];
			shop.playText = Text("Play", shop.transform);
		});
		// Only Group 2 level 1 is unlocked after the build, so the panel shows that icon unlocked
		// and the other two locked.
		Levels().GetLevel(1, Group2, 1).SetUnlocked(true);
	}

	static void Enter(string screen) { EngineHost.Step(); UtilsHistory.Instance.GoTo(screen); EngineHost.Step(); }
	/// <summary>
	/// Projects the component's world position through the map camera and taps that screen point.
	/// </summary>
	void Tap(Component onMap) { Vector3 p = mapCamera.WorldToScreenPoint(onMap.transform.position); Tap(p.x, p.y); }
	/// <summary>
	/// Sends two touches on row 320 with finger ids 0 and 1 in the given phase, then runs the given
	/// number of frames.
	/// </summary>
	static void Touches(float a, float b, TouchPhase phase, int frames)
	{
		EngineHost.SetTouches(new Touch { position = new Vector2(a, 320f), phase = phase }, new Touch { fingerId = 1, position = new Vector2(b, 320f), phase = phase });
		EngineHost.Step(frames);
	}
	static bool Logged(string text) { return EngineHost.Logs.Exists(l => l.Contains(text)); }
	/// <summary>
	/// The price text a buy question should contain: the coin character and 200, coloured yellow.
	/// </summary>
	static string Yellow200 { get { return SpecialChars.MakeYellow(SpecialChars.CoinDyslexic() + "200"); } }

	[Fact]
	public void DraggingThrowingAndPinchingTheMapStayWithinItsBounds()
	{
		BuildMap();
		Enter("LevelSelectMap");
		// At size 960 a pixel is 3 map units: a finger 100 pixels right moves the view 300 left.
		Pointer(480f, 320f, true);
		Pointer(480f, 320f, true);
		Pointer(580f, 320f, true);
		for (int i = 0; i < 5; i++) Pointer(580f, 320f, true);
		// 2000 minus 300 gives 1700.
		Assert.Equal(1700f, map.Position.x, 1);
		// A flick and let go: the view flies on and comes to rest on the left bound.
		foreach (float x in new[] { 600f, 620f, 640f }) Pointer(x, 320f, true);
		Pointer(640f, 320f, false);
		EngineHost.StepSeconds(3f);
		// 1500 is minX; y and z are unchanged by the fling.
		Assert.Equal(new Vector3(1500f, 0f, -10f), mapCamera.transform.position);
		// Two fingers pinched to half their distance zoom out as far as a pinch may, then ease back to the bound.
		Touches(400f, 560f, TouchPhase.Began, 1);
		Touches(400f, 560f, TouchPhase.Stationary, 4);
		Touches(440f, 520f, TouchPhase.Moved, 6);
		// The finger gap shrinks from 160 to 80 pixels. The size stops at maxDuringDragSize, 1100,
		// rather than going on past it.
		Assert.Equal(1100f, mapCamera.orthographicSize);
		Touches(440f, 520f, TouchPhase.Ended, 1);
		EngineHost.SetTouches();
		EngineHost.StepSeconds(6f);
		// Once the touches end, the size eases back to maxSize, 960.
		Assert.Equal(960f, mapCamera.orthographicSize);
		AssertNoExceptions();
	}

	[Fact]
	public void TappingAGroupZoomsInOnItsPanelAndDraggingZoomsBackOut()
	{
		BuildMap();
		Enter("LevelSelectMap");
		Tap(groupTile);
		// The camera centres on the group tile and zooms in to minSize, 320.
		Assert.True(mapCamera.transform.position == new Vector3(1700f, 300f, -10f) && mapCamera.orthographicSize == 320f);
		// The panel title is built from the tile's series and area.
		Assert.True(panel.visibilityObject.activeSelf && panel.groupName.Text == "Series 1 Group 2");
		Assert.Equal(new[] { "1", "2", "3" }, System.Array.ConvertAll(panel.levelIcons, i => i.levelText.Text));
		Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(panel.levelIcons, i => i.locked.activeSelf));
		Pointer(100f, 100f, true);
		Pointer(100f, 100f, true);
		// A 20-pixel drag released on the zoomed view zooms back out to 960 and hides the panel.
		Pointer(120f, 100f, false);
		EngineHost.StepSeconds(1f);
		Assert.True(mapCamera.orthographicSize == 960f && !panel.visibilityObject.activeSelf);
		// Group1's arrow, shown while its level 2 is locked, is gone once another group shows.
		GameObject arrow = panel.bouncingArrowLevel1 = Make("Arrow", panel.transform);
		// Setting Visibility to 1 refreshes the panel for the tile's current area; Group 1's level
		// 2 is locked, so the arrow shows.
		groupTile.area = Group1; panel.Visibility = 1f;
		Assert.True(arrow.activeSelf);
		// Hiding the panel and showing it again for Group 2 turns the arrow off.
		panel.Visibility = 0f; groupTile.area = Group2; panel.Visibility = 1f;
		Assert.False(arrow.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void ASeriesTileShowsItsBestTotalMedalChallengesAndLock()
	{
		BuildMap();
		// Stores a best consecutive total of 2500 for series 1 freestyle, the area the series tile
		// shows.
		TDPlayerPrefs.SetInt(Levels().GetConsecutiveScoreTotalKey(1, Freestyle), 2500);
		// One challenge on series 1's leaderboard makes the tile's badge show "1".
		new DChallengeBase(DLeaderboard.GetLeaderboard("leaderboard1").challenges, new User(), 3000, 50);
		Enter("LevelSelectMap");
		Assert.Equal("2500", seriesTile.score.Text);
		// 2500 reaches medal 2 of the 1000/2000/3000 targets, so only the second star is enabled.
		Assert.Equal(new[] { false, true, false }, new[] { seriesTile.star1.enabled, seriesTile.star2.enabled, seriesTile.star3.enabled });
		Assert.True(seriesTile.badge.gameObject.activeSelf && seriesTile.badge.numberText.Text == "1");
		// Nothing in series 1 freestyle is unlocked, so the lock's Unlocked bool is false.
		Assert.False(seriesTile.locked.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("Unlocked").Value);
		AssertNoExceptions();
	}

	[Fact]
	public void ALockedTileShakesAndSellsItsAreaOnlyForCoinsWeHave()
	{
		BuildMap();
		Enter("LevelSelectMap");
		// 100 coins is less than the 200 price.
		FEInfoBar.AwardCoins(100);
		Vector3 tile = mapCamera.WorldToScreenPoint(seriesTile.transform.position);
		Pointer(tile.x, tile.y, true);
		// Pressing a locked tile punches its lock object and plays the ErrorLocked sound before
		// the finger is released.
		Assert.Same(seriesTile.locked, iTween.Punches[0].target);
		Assert.True(GameObject.Find("AudioObject ErrorLocked"));
		Pointer(tile.x, tile.y, false);
		EngineHost.StepSeconds(1f);
		Assert.True(question.questionText.Text.StartsWith(Language.Get("AreaLocked")) && question.questionText.Text.Contains(Yellow200));
		// Accepting with too few coins replaces the question with a NotEnoughCoins message; the
		// tap at 288 answers that message.
		Tap(480f, 320f);
		Assert.Equal(Language.Get("NotEnoughCoins"), question.questionText.Text);
		Tap(288f, 320f);
		// With 300 coins, buying leaves 100.
		FEInfoBar.AwardCoins(200);
		Tap(tile.x, tile.y);
		Tap(480f, 320f);
		Assert.Equal("100", FEInfoBar.Instance.coinsText.Text);
		Assert.True(Levels().GetLevel(1, Freestyle, 1).GetUnlocked());
		Assert.True(Logged("Metric BuyLevel Level=1031"));
		// The lock's ShowUnlock bool is set once the area is bought.
		Assert.True(seriesTile.locked.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("ShowUnlock").Value);
		AssertNoExceptions();
	}

	[Fact]
	public void ALevelIconIsBoughtThenStartsItsLevel()
	{
		BuildMap();
		Levels().GetLevel(1, Group1, 1).SetScore(1000, 0f, 0f, 0, new int[4]);
		FEInfoBar.AwardCoins(300);
		Enter("LevelSelectMap");
		Tap(groupTile);
		FELevelIcon icon = panel.levelIcons[1];
		// Icon 1 is level 2 of Group 2, which is locked, so tapping it asks for its price.
		Tap(icon);
		Assert.Contains(Yellow200, question.questionText.Text);
		Tap(480f, 320f);
		Assert.Equal("100", FEInfoBar.Instance.coinsText.Text);
		Assert.True(Logged("Metric BuyLevel Level=1062"));
		// Now that the level is bought, a second tap starts it: the Loading screen opens and the
		// level's attempts count 1.
		Tap(icon);
		EngineHost.StepSeconds(1f);
		Assert.Equal("Loading", Current());
		Assert.True(Levels().CurrentLevel == Levels().GetLevel(1, Group2, 2) && Levels().CurrentLevel.GetNumAttempts() == 1);
		// The icon's x and y scale are still equal after the taps.
		Assert.Equal(icon.transform.localScale.x, icon.transform.localScale.y);
		AssertNoExceptions();
	}

	[Fact]
	public void TheLevelSelectScreenComesBackOnTheLastAreaAtItsNextLevel()
	{
		// The same build runs twice so that the second scene reads what the first stored.
		System.Action build = () => EngineHost.Build(() => {
			LevelDefinitions(); Make("UI", null, typeof(UIUpdate)); Question();
			FELevelSelect select = Screen("LevelSelect", typeof(FELevelSelect)).GetComponent<FELevelSelect>();
			FELevelSummary summary = select.levelSummary = Add<FELevelSummary>("Summary", select.transform);
			summary.levelName = Text("Name", summary.transform);
			summary.score = Text("Score", summary.transform);
			summary.stars = new TDQuad[0];
		});
		build();
		Levels().SetCurrentLevel(1, Group2, 1);
		Levels().GetLevel(1, Group2, 1).SetUnlocked(true);
		Levels().GetLevel(1, Group2, 2).SetUnlocked(true);
		EngineHost.Reset();
		build();
		Enter("LevelSelect");
		// With Group 2 current and levels 1 and 2 unlocked, the summary comes back on Group 2 at
		// level 3.
		Assert.Equal("Series 1 Group 2 3", Object.FindObjectOfType<FELevelSummary>().levelName.Text);
		AssertNoExceptions();
	}

	[Fact]
	public void TheHudShowsTheOverallScoreUntilWeAreOnTheOverallLeaderboard()
	{
		FELevelSelectHUD2 hud = null;
		EngineHost.Build(() => {
			LevelDefinitions(); Make("UI", null, typeof(UIUpdate)); Question();
			hud = Screen("LevelSelectHUD2", typeof(FELevelSelectHUD2)).GetComponent<FELevelSelectHUD2>();
			hud.score = Text("Score", hud.transform);
			hud.us = Avatar("Us", hud.transform); hud.prev = Avatar("Prev", hud.transform); hud.next = Avatar("Next", hud.transform);
		});
		// The HUD adds the stored totals of series 1 and 3, 2500 + 700 = 3200, although the
		// definitions hold no series 3.
		TDPlayerPrefs.SetInt(Levels().GetConsecutiveScoreTotalKey(1, Freestyle), 2500);
		TDPlayerPrefs.SetInt(Levels().GetConsecutiveScoreTotalKey(3, Freestyle), 700);
		Enter("LevelSelectHUD2");
		Assert.Equal("3200", hud.score.Text);
		// The overall leaderboard holds no one else yet, so neither neighbour is shown.
		Assert.False(hud.prev.gameObject.activeSelf || hud.next.gameObject.activeSelf);
		DLeaderboard board = DLeaderboard.GetLeaderboard("leaderboard0");
		foreach (int score in new[] { 1000, 3000 })
		{
			DLeaderboard.Entry entry = new DLeaderboard.Entry { user = new User { name = "Rider" + score }, Score = score };
			board.entries.Add(entry, entry);
		}
		// Our 2000 falls between the two entries. Raising scoresUpdatedEvent makes the HUD show
		// the 1000 rider as prev and the 3000 rider as next.
		board.SubmitScore(2000, 0);
		board.scoresUpdatedEvent(board);
		Assert.True(hud.prev.gameObject.activeSelf && hud.next.gameObject.activeSelf);
		Assert.Equal(new[] { "Rider1000", "1000", "Rider3000", "3000" }, new[] { hud.prev.nameText.Text, hud.prev.scoreText.Text, hud.next.nameText.Text, hud.next.scoreText.Text });
		AssertNoExceptions();
	}

	[Fact]
	public void TheRewardHintShowsOverAQuestionWhenASponsorPaysButNotOverAnUnlock()
	{
		FERewardHint hint = null;
		TFLevelUnlockBase unlock = null;
		EngineHost.Build(() => {
			Make("UI", null, typeof(UIUpdate));
			question = Question();
			hint = Add<FERewardHint>("RewardHint");
			hint.quad = Add<TDQStretch>("Quad", hint.transform);
			unlock = Make("Level", null, typeof(TFLevelDefinition), typeof(TFLevelUnlockBase)).GetComponent<TFLevelUnlockBase>();
			unlock.unlockText = "LevelUnlocked";
		});
		PhiGame.Init();
		question.Ask("Buy it?", "Ok", null, null);
		EngineHost.StepSeconds(1f);
		// The hint is at full scale while the question is open.
		Assert.Equal(Vector3.one, hint.transform.localScale);
		Tap(288f, 320f);
		// Answering the question shrinks the hint to zero in x and y.
		Assert.Equal(new Vector3(0f, 0f, 1f), hint.transform.localScale);
		// An unlock with text opens its own message, but the hint stays hidden behind it.
		unlock.Unlock(null, null);
		EngineHost.StepSeconds(1f);
		Assert.False(hint.gameObject.activeSelf);
		AssertNoExceptions();
	}
}
