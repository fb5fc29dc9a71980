/*
 * Tests the level registry that TFLevelManager builds from a hierarchy of series, area and level
 * objects. The tests cover lookups and counts, the chosen level surviving a rebuild, score saving
 * and high-score events, queued unlock messages, server-redirected unlock checks, leaderboard and
 * medal mapping, the consecutive five-level mode and the choice of endless levels. Each test
 * builds its scene through EngineHost.Build with the shared Levels helper, and adds Bike where
 * bike data is read. It then drives TFLevelManager.Instance. Several tests call EngineHost.Reset
 * and Build again to check that the stored state is read back into a fresh registry.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelJobsTests : GameTest
{
	const TFLevelManager.AreaType Freestyle = TFLevelManager.AreaType.freestyle, Endless = TFLevelManager.AreaType.endless;

	/// <summary>
	/// The registry as the level definitions' scene holds it: series 1 and 2, each with a freestyle
	/// area of five levels (scene "Park") and an endless area of three (scene "Endless").
	/// </summary>
	static Transform Levels()
	{
		// Creation order sets the child indices that other tests rely on. Series 1 is child 0 of
		// the manager, and each series' freestyle area is its child 0, so GetChild(0).GetChild(0)
		// is series 1's freestyle area.
		Transform manager = Make("LevelManager", null, typeof(TFLevelManager)).transform;
		for (int s = 1; s <= 2; s++)
		{
			TFLevelSeries series = Add<TFLevelSeries>("Series" + s, manager);
			series.seriesNum = s;
			foreach (TFLevelManager.AreaType type in new[] { Freestyle, Endless })
			{
				// Area and level names come from the enum's ToString, so a level is named like
				// "endless 3", the name the first test asserts.
				TFLevelArea area = Add<TFLevelArea>(type + "Area", series.transform);
				area.areaType = type;
				// These are the medal thresholds. A total of 2100 or 2500 passes 1000 and 2000 but
				// not 3000, giving medal 2, and GetMedalScores returns this array for the area's
				// leaderboard.
				area.seriesTargets = new[] { 1000, 2000, 3000 };
				for (int i = 1; i <= (type == Freestyle ? 5 : 3); i++)
				{
					TFLevelDefinition level = Add<TFLevelDefinition>(type + " " + i, area.transform);
					// Star thresholds: a best score of 800 passes 100 and 600 but not 1000, giving
					// the two stars the score test expects.
					level.targets = new[] { 100, 600, 1000 };
					level.levelScene = type == Freestyle ? "Park" : "Endless";
				}
			}
		}
		return manager;
	}

	/// <summary>The bike manager with bike 0 and its four parts of two levels, and the missions it tells.</summary>
	static void Bike()
	{
		// A single object carries both TFBikeManager and TFChallengeMgr for the tests that save
		// scores.
		TFBikeDefinition bike = Add<TFBikeDefinition>("Bike0", Make("Bikes", null, typeof(TFBikeManager), typeof(TFChallengeMgr)).transform);
		bike.stats = new TFBikeDefinition.BikeStats();
		bike.parts = new TFBikeDefinition.BikePart[4];
		for (int i = 0; i < 4; i++)
		{
			bike.parts[i] = new TFBikeDefinition.BikePart();
			// Part ids run from 1 to 4 in slot order, so the key BikeFitted_0P3 in the score test
			// lands in the third slot of the saved parts array.
			bike.parts[i].id = (TFBikeDefinition.BikePart.Parts)(i + 1);
			bike.parts[i].levels = new[] { new TFBikeDefinition.BikeStats(), new TFBikeDefinition.BikeStats() };
		}
	}

	[Fact]
	public void TheRegistryBuildsItsLevelsFromItsChildrenAndKeepsTheChosenLevelOverARestart()
	{
		EngineHost.Build(() => Levels());
		TFLevelManager levels = TFLevelManager.Instance;
		// The registry finds 2 series, 5 freestyle levels and 3 endless levels in series 2,
		// counted from the children that Levels built.
		Assert.Equal(new[] { 2, 5, 3 }, new[] { levels.GetNumSeries(), levels.GetNumLevels(2, Freestyle), levels.GetNumLevels(2, Endless) });
		TFLevelDefinition level = levels.GetLevel(2, Endless, 3);
		Assert.Equal("endless 3", level.name);
		// Each level knows its series, area and number from where it sits in the hierarchy.
		Assert.Equal(new object[] { 2, Endless, 3 }, new object[] { level.LevelSeries, level.LevelArea, level.LevelNumber });
		// Before any choice is made, the current level is series 1, freestyle, level 1.
		Assert.Same(levels.GetLevel(1, Freestyle, 1), levels.CurrentLevel);
		levels.SetCurrentLevel(2, Endless, 3);
		// Choosing a level activates only that level's object; the other levels' objects are
		// deactivated.
		Assert.True(level.gameObject.activeSelf && !levels.GetLevel(1, Freestyle, 1).gameObject.activeSelf && !levels.GetLevel(2, Endless, 2).gameObject.activeSelf);
		// After a reset and rebuild, the chosen level and its series are read back, so both must
		// have been stored.
		EngineHost.Reset();
		EngineHost.Build(() => Levels());
		Assert.Equal("endless 3", TFLevelManager.Instance.CurrentLevel.name);
		Assert.Equal(2, TFLevelManager.Instance.CurrentSeriesNum);
		AssertNoExceptions();
	}

	[Fact]
	public void ARunSavesTheBestScoreStarsBikeAndFirstCompletionAndTellsOfANewHighScore()
	{
		EngineHost.Build(() => { Levels(); Bike(); });
		List<string> highScores = new List<string>();
		// Records the previous and new part levels for each high-score event so the test can check
		// how many events fired and with what parts.
		TFLevelManager.NewHighScoreEvent = (prevBike, prevParts, bike, parts) => highScores.Add(string.Join(",", prevParts) + ">" + string.Join(",", parts));
		TFLevelManager levels = TFLevelManager.Instance;
		levels.SetCurrentLevel(1, Freestyle, 2);
		// With the second flag false, the 900 is not kept, and a level with no score reports -1.
		levels.SaveScore(true, false, 900, 0f, 0f);
		Assert.Equal(-1, levels.CurrentLevel.GetScore());
		levels.SaveScore(true, true, 500, 0f, 0f);
		// Fits level 2 in the third part slot before the 800 run, so that run's bike parts differ
		// from the first score's.
		TDPlayerPrefs.SetInt("BikeFitted_0P3", 2);
		levels.SaveScore(true, true, 800, 0f, 0f);
		levels.SaveScore(true, true, 700, 0f, 0f);
		// After SaveScore the in-progress state is Scored.
		Assert.Equal(TFLevelManager.LevelInProgressStates.Scored, TFLevelManager.GetLevelInProgressState());
		EngineHost.Reset();
		EngineHost.Build(() => { Levels(); Bike(); });
		TFLevelDefinition level = TFLevelManager.Instance.GetLevel(1, Freestyle, 2);
		// After the rebuild, the best of 500, 800 and 700 is 800, which gives 2 stars. The
		// completion count is 1 although three completed runs were saved, and the best run's bike
		// is bike 0.
		Assert.Equal(new[] { 800, 2, 2, 1, 0 }, new[] { level.GetScore(), level.GetNumStars(), TFLevelManager.Instance.GetNumLevelStars(), TDPlayerPrefs.GetInt("NumLevelsCompleted"), level.GetPBBikeID() });
		Assert.Equal(new[] { 0, 0, 2, 0 }, level.GetPBBikeParts());
		// Only one event fired. The first score of 500 raised none, 800 raised one with the third
		// part going from 0 to 2, and 700 did not beat 800.
		Assert.Equal(new[] { "0,0,0,0>0,0,2,0" }, highScores);
		AssertNoExceptions();
	}

	[Fact]
	public void UnlocksDueAreShownOneAtATimeAndQuietOnesAtOnce()
	{
		FEQuestion question = null;
		EngineHost.Build(() => {
			Transform park = Levels().GetChild(0).GetChild(0);
			question = Question();
			// On the levels they open once level 1 is done: 2 and 3 with a message, 4 quietly, 5 when level 2 is done too.
			foreach (int i in new[] { 2, 3, 4, 5, 5 })
			{
				TFLevelUnlockBase unlocker = park.GetChild(i - 1).gameObject.AddComponent<TFLevelUnlockBase>();
				unlocker.requiredArea = Freestyle;
				unlocker.unlockText = i < 4 ? "LevelUnlocked" : null;
			}
			park.GetChild(4).GetComponents<TFLevelUnlockBase>()[1].isSubRequirement = true;
			park.GetChild(4).GetComponents<TFLevelUnlockBase>()[1].requiredLevel = 2;
		});
		TFLevelManager levels = TFLevelManager.Instance;
		levels.CheckUnlocks();
		Assert.False(levels.AreUnlocksPending());
		levels.GetLevel(1, Freestyle, 1).SetScore(500, 0f, 0f, 0, new int[4]);
		levels.CheckUnlocks();
		// Scoring level 1 leaves two unlocks pending, levels 2 and 3, which carry messages. Level
		// 4 unlocks at once because it has no text. Level 5 stays locked because its
		// sub-requirement still needs level 2 done.
		Assert.Equal(2, levels.GetNumPendingUnlocks());
		Assert.True(levels.IsLevelUnLocked(1, Freestyle, 4) && !levels.IsLevelUnLocked(1, Freestyle, 5) && !levels.IsLevelUnLocked(1, Freestyle, 2));
		// Pending unlocks are shown one at a time as questions. While a question is open,
		// CanShowRewardHint reports false.
		levels.ShowUnlock();
		EngineHost.StepSeconds(1f);
		Assert.True(question.IsOpen() && !TFLevelUnlockBase.CanShowRewardHint() && question.questionText.Text == Language.Get("LevelUnlocked"));
		// Level 2 is unlocked when its message shows, and level 3 waits until that message is
		// answered.
		Assert.True(levels.IsLevelNewlyUnLocked(1, Freestyle, 2) && !levels.IsLevelUnLocked(1, Freestyle, 3));
		question.Answer(1);
		EngineHost.StepSeconds(1f);
		Assert.True(question.IsOpen() && levels.IsLevelUnLocked(1, Freestyle, 3));
		question.Answer(1);
		EngineHost.StepSeconds(1f);
		Assert.True(!question.IsOpen() && TFLevelUnlockBase.CanShowRewardHint() && !levels.AreUnlocksPending());
		// The last unlock is recorded as a "series,area,level" string.
		Assert.Equal("1,freestyle,3", TFLevelManager.GetLastLevelUnlocked());
		AssertNoExceptions();
	}

	[Fact]
	public void AServerDefinedUnlockAsksAboutTheLevelTheServerNames()
	{
		EngineHost.Build(() => Levels());
		TFLevelManager.Instance.UnlockLevel(1, Freestyle, 1);
		// With no server settings, the check uses the default place passed in, which was just
		// unlocked.
		Assert.True(TFLevelManager.IsServerDefinedLevelUnlocked("Tutorial", 1, Freestyle, 1));
		// The server sends only a series and an area, the area as the enum's integer value. The
		// check now points at series 2's endless area and fails until a level there is unlocked.
		GameServer.SendSettings(new Dictionary<string, string> { { "TutorialSeries", "2" }, { "TutorialArea", ((int)Endless).ToString() } });
		Assert.False(TFLevelManager.IsServerDefinedLevelUnlocked("Tutorial", 1, Freestyle, 1));
		TFLevelManager.Instance.UnlockLevel(2, Endless, 1);
		Assert.True(TFLevelManager.IsServerDefinedLevelUnlocked("Tutorial", 1, Freestyle, 1));
	}

	[Fact]
	public void LeaderboardIdsLeadToTheirAreaAndItsMedalTargets()
	{
		// Series 1 also has an arena of one level, which has no leaderboard of its own.
		EngineHost.Build(() => { TFLevelArea arena = Add<TFLevelArea>("Arena", Levels().GetChild(0)); arena.seriesTargets = new[] { 1000, 2000, 3000 }; Add<TFLevelDefinition>("Arena 1", arena.transform).targets = new[] { 1 }; });
		TFLevelManager levels = TFLevelManager.Instance;
		// 2500 passes 1000 and 2000 of the arena's seriesTargets, so its medal is 2.
		levels.GetLevel(1, TFLevelManager.AreaType.arena, 1).SetScore(2500, 0f, 0f, 0, new int[0]);
		Assert.Equal(2, levels.GetMedal(1, TFLevelManager.AreaType.arena));
		Assert.Equal(new[] { "Endless", "Locked" }, new[] { levels.GetUserReadableAreaName(Endless), levels.GetUserReadableAreaName(TFLevelManager.AreaType.max) });
		Assert.Equal(new[] { "G1", "G7" }, new[] { levels.GetUserReadableAreaDescription(1, TFLevelManager.AreaType.group1), levels.GetUserReadableAreaDescription(1, TFLevelManager.AreaType.group7) });
		Assert.NotEmpty(levels.GetUserReadableAreaDescription(1, Endless));
		Assert.Contains("ladder", levels.GetUserReadableAreaDescription(1, TFLevelManager.AreaType.ladder));
		// Both the whole freestyle area (level -1) and endless level 3 map to series 2's
		// "leaderboard2". A single freestyle level has no leaderboard.
		Assert.Equal(new[] { "leaderboard2", "leaderboard2", "NoLeaderboard" }, new[] { levels.GetLeaderboardID(2, Freestyle, -1), levels.GetLeaderboardID(2, Endless, 3), levels.GetLeaderboardID(2, Freestyle, 1) });
		Assert.Same(levels.GetArea(2, Freestyle), levels.GetAreaFromLeaderboardID("leaderboard2"));
		Assert.Equal(new[] { 1000, 2000, 3000 }, levels.GetMedalScores(DLeaderboard.GetLeaderboard("leaderboard2")));
		// The area has no stored total yet, so its medal is 0.
		Assert.Equal(0, levels.GetMedal(2, Freestyle));
	}

	[Fact]
	public void TheFiveLevelSeriesAdvancesCountsRetriesKeepsItsBestTotalForAMedalAndQuitsBackToZero()
	{
		EngineHost.Build(() => Levels());
		TFLevelManager levels = TFLevelManager.Instance;
		levels.SetCurrentLevel(2, Freestyle, 1);
		// Run 2 is followed by a paid retry, so the 900 replays level 3. The levels played are 1,
		// 2, 3, 3, 4 and 5, and the best total is 300+300+900+300+300 = 2100.
		int[] scores = { 300, 300, 300, 900, 300, 300 };
		List<int> played = new List<int>();
		for (int run = 0; run < scores.Length; run++)
		{
			// As the series screen does on entering, then a run's score.
			levels.StartConsecutiveMode(levels.CurrentSeriesNum, Freestyle);
			played.Add(levels.CurrentLevelNum);
			levels.SaveScore(false, false, scores[run], 0f, 0f);
			if (run == 2)
			{
				// The series screen's paid retry: counted, and back one level.
				TFLevelManager.SetConsecutiveModeNumRetries(TFLevelManager.GetConsecutiveModeNumRetries() + 1);
				TFLevelManager.SetConsecutiveModeProgress(TFLevelManager.GetConsecutiveModeProgress() - 1);
				// After three runs of 300 the total was 900. Stepping progress back one level
				// drops level 3's score, so the total counts only levels below the progress.
				Assert.Equal(600, levels.GetConsecutiveTotalScore());
			}
		}
		Assert.Equal(new[] { 1, 2, 3, 3, 4, 5 }, played);
		// Progress 6 lies past level 5, there was 1 retry, and the stored best total of 2100 gives
		// medal 2.
		Assert.Equal(new[] { 6, 1, 2100, 2 }, new[] { TFLevelManager.GetConsecutiveModeProgress(), TFLevelManager.GetConsecutiveModeNumRetries(), levels.GetConsecutiveTotalScore(2, Freestyle), levels.GetMedal(2, Freestyle) });
		levels.QuitConsecutiveMode();
		// Quitting clears progress, retries and the running total, but the stored best total
		// stays.
		Assert.Equal(new[] { 0, 0, 0, 2100 }, new[] { TFLevelManager.GetConsecutiveModeProgress(), TFLevelManager.GetConsecutiveModeNumRetries(), levels.GetConsecutiveTotalScore(), levels.GetConsecutiveTotalScore(2, Freestyle) });
		AssertNoExceptions();
	}

	[Fact]
	public void AnEndlessGoPicksAnUnplayedUnlockedLevelTheLoadingScreenStartsItAndARetryStartsItAgain()
	{
		// Loading the Endless scene creates an object destroyed on level change, so counting those
		// objects shows how many level loads are still live. The Retry scene adds an
		// FERetryLoader.
		EngineHost.RegisterScene("Endless", () => Make("EndlessLevel", null, typeof(UtilsDestroyOnLevelChange)));
		EngineHost.RegisterScene("Retry", () => Make("Retry", null, typeof(FERetryLoader)));
		EngineHost.Build(() => {
			Levels();
			Make("UI", null, typeof(UIUpdate));
			Make("Loading", null, typeof(FELoadingScreen), typeof(UtilsScene)).GetComponent<UtilsScene>().startDisabled = true;
		});
		// One frame lets the built objects start before levels are unlocked.
		EngineHost.Step();
		TFLevelManager levels = TFLevelManager.Instance;
		// Only endless levels 1 and 2 are unlocked, so every go must pick one of these two.
		levels.UnlockLevel(1, Endless, 1);
		levels.UnlockLevel(1, Endless, 2);
		List<int> played = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			levels.GoToEndlessLevel();
			EngineHost.StepSeconds(1f);
			played.Add(levels.CurrentLevelNum);
		}
		// The first two goes take each unplayed level in turn. Once both have been played, the
		// third may be either.
		Assert.Equal(new[] { 1, 2 }, played.GetRange(0, 2));
		Assert.InRange(played[2], 1, 2);
		Assert.Equal(TFLevelManager.LevelInProgressStates.Started, TFLevelManager.GetLevelInProgressState());
		// Only one level object remains, so each load replaced the one before.
		Assert.Single(Object.FindObjectsOfType(typeof(UtilsDestroyOnLevelChange)));
		Application.LoadLevelAdditive("Retry");
		EngineHost.StepSeconds(1f);
		// The retry loader starts the current level again: three goes plus one retry give 4
		// attempts across the two levels.
		Assert.Equal(4, levels.GetLevel(1, Endless, 1).GetNumAttempts() + levels.GetLevel(1, Endless, 2).GetNumAttempts());
		Assert.Equal("Loading", Current());
		AssertNoExceptions();
	}
}
