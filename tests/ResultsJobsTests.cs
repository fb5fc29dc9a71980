/*
 * Exercises the results flow and in-run HUD pieces with hand-built scenes. Helpers assemble the
 * front-end services, level registry, results screen, award pop-up and run objects, and each test
 * steps the engine host and asserts on texts, FSM variables, saved prefs and coin counts. The main
 * results test chains mission display, completion animations, the mission and star awards, the
 * rechallenge dialog and the final buttons in one ordered sequence, waiting on each step with
 * StepUntil. The other tests cover the spinning award slots, XP level-ups, the score list reveal,
 * HUD coins and distance, endless coins, danger markers, rider hit reports and power-up buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A mission of the level: its text and progress; the test completes it as a run would.</summary>
public class TestMission : TFChallengeBase
{
	/// <summary>
	/// Progress is amount out of a fixed total of 3, so amount 2 reads as two thirds.
	/// </summary>
	public float amount;
	public override string GetString() { return "Do trick " + name; }
	public override bool GetProgress(out float a, out float total) { a = amount; total = 3f; return true; }
	public void Complete() { ChallengeCompleted(); }
}

/// <summary>Plays an award slot's FSM: it passes the finger's press and release to the award pop-up.</summary>
public class AwardSlotFsm : MonoBehaviour
{
	/// <summary>
	/// Sends to the slot's parent, so each slot must be a direct child of the award object it
	/// reports to.
	/// </summary>
	void OnPress(UIUser user) { transform.parent.SendMessage("OnPressAward", user); }
	void OnRelease(UIUser user) { transform.parent.SendMessage("OnReleaseAward", user); }
}

public class ResultsJobsTests : GameTest
{
	/// <summary>
	/// Steps a frame after the set so the change is acted on before the caller asserts.
	/// </summary>
	static void SetVar(PlayMakerFSM fsm, string name, bool value) { fsm.FsmVariables.GetFsmBool(name).Value = value; EngineHost.Step(); }
	/// <summary>
	/// A full tap, press then release at one point, at height 320, the row that the award slots and
	/// power-up buttons sit on.
	/// </summary>
	static void Tap(float x) { Pointer(x, 320f, true); Pointer(x, 320f, false); }

	/// <summary>
	/// The front end's services (GUI, sounds, info bar, pop-up, question), the power-ups, and the
	/// level registry with series 1's group 1 of five levels, level 1 current.
	/// </summary>
	static void FrontEnd()
	{
		Question();
		TFPowerUpManager powerUps = Add<TFPowerUpManager>("PowerUps");
		for (int i = 0; i < 4; i++) powerUps.bitmaps[i] = ScriptableObject.CreateInstance<TDBitmap>();
		// Makes group 1 the current area through saved prefs.
		TDPlayerPrefs.SetInt("LvlMan_CurArea", (int)TFLevelManager.AreaType.group1);
		TFLevelSeries series = Add<TFLevelSeries>("Series1", Add<TFLevelManager>("Levels").transform);
		series.seriesNum = 1;
		TFLevelArea group = Add<TFLevelArea>("Group1", series.transform);
		group.areaType = TFLevelManager.AreaType.group1;
		// Each level's targets are 100, 600 and 1000; the main test's score of 200 per level
		// clears only the first.
		for (int i = 1; i <= 5; i++) Add<TFLevelDefinition>("Group1 " + i, group.transform).targets = new[] { 100, 600, 1000 };
	}

	/// <summary>
	/// The results screen as its scene holds it: the missions part with its texts, bars and FSMs, the
	/// award pop-up with three slots 3 units apart (slot 0 at screen x 288), the rechallenge dialog
	/// and the XP bar; bike 0 and eight missions (three awarded before, active are 3, 4 and 5).
	/// </summary>
	static FEResultsScreen Results()
	{
		FrontEnd();
		GameObject bikes = Make("Bikes", null, typeof(TFBikeManager), typeof(TFChallengeMgr));
		TFBikeDefinition bike = Add<TFBikeDefinition>("Bike0", bikes.transform);
		bike.stats = new TFBikeDefinition.BikeStats();
		bike.parts = new TFBikeDefinition.BikePart[0];
		TFChallengeBase[] missions = new TFChallengeBase[8];
		// Named by index so tests can find a mission object with GameObject.Find("3") and so on.
		for (int i = 0; i < 8; i++) missions[i] = Add<TestMission>(i.ToString(), bikes.transform);
		bikes.GetComponent<TFChallengeMgr>().challenges = missions;
		// Marks missions 0 to 2 as awarded for bike 0, which leaves 3, 4 and 5 as the three active
		// ones.
		for (int i = 0; i < 3; i++) TDPlayerPrefs.SetInt("Challenge_B0C" + i, 1);

		FEMissionAward award = Add<FEMissionAward>("Award");
		award.message = Text("Message", award.transform);
		award.coinBitmap = ScriptableObject.CreateInstance<TDBitmap>();
		award.cashBitmap = ScriptableObject.CreateInstance<TDBitmap>();
		award.buttons = new FEMissionAward.Button[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = Make("Slot" + i, award.transform, typeof(BoxCollider), typeof(PulsingScale), typeof(AwardSlotFsm));
			// Gives x of -3, 0 and 3 units. With slot 0 at screen x 288 that is 64 pixels a unit,
			// which puts slot 1 at 480 and slot 2 at 672.
			slot.transform.localPosition = new Vector3(3f * (i - 1), 0f, 0f);
			award.buttons[i] = new FEMissionAward.Button { button = slot.GetComponent<BoxCollider>(), pulsingScale = slot.GetComponent<PulsingScale>(),
				multiplierText = Text("Amount", slot.transform), icon = Add<TDQStretch>("Icon", slot.transform) };
		}

		FEResultsScreen results = Add<FEResultsScreen>("Results");
		results.awardPopUp = award;
		results.buttons = Make("Buttons", results.transform);
		TFResultsScreenChallenges c = results.challenges = Add<TFResultsScreenChallenges>("Missions", results.transform);
		// One pop-up shows both the mission award and the level-star award, which the main test
		// taps through in turn.
		c.awardPopUp = c.levelStarAwardPopUp = award;
		// One FSM object serves as the results, score HUD and stars FSM, so a variable set through
		// ScoreHUDFsm is also read through resultsScreenFSM.
		c.resultsScreenFSM = c.ScoreHUDFsm = c.starsFsm = Add<PlayMakerFSM>("ScoreHUD", c.transform);
		c.missionsProgress = new FESliderBar[3];
		PlayMakerFSM[] fsms = new PlayMakerFSM[3];
		CCText[] texts = new CCText[3];
		for (int i = 0; i < 3; i++)
		{
			texts[i] = Text("Mission" + i, c.transform);
			fsms[i] = texts[i].gameObject.AddComponent<PlayMakerFSM>();
			// Each mission text object also carries that mission's FSM and progress bar, index for
			// index.
			c.missionsProgress[i] = texts[i].gameObject.AddComponent<FESliderBar>();
		}
		c.challenge1Text = texts[0]; c.challenge2Text = texts[1]; c.challenge3Text = texts[2];
		c.challenge1Fsm = fsms[0]; c.challenge2Fsm = fsms[1]; c.challenge3Fsm = fsms[2];

		FERechallengeDialog dialog = results.rechallengeDialog = Add<FERechallengeDialog>("Rechallenge");
		dialog.message = Text("Message", dialog.transform);
		dialog.fbButtons = dialog.gcButtons = Make("Buttons", dialog.transform);
		dialog.avatars = new TDQStretch[0];

		FEXPBar xp = Add<FEXPBar>("XPBar");
		xp.xpSlider = Add<FESliderBar>("Slider", xp.transform);
		xp.xpParticles = Make("Particles", xp.transform);
		xp.xpText = xp.lvlText = Text("Level", xp.transform);
		return results;
	}

	[Fact]
	public void TheResultsShowTheMissionsThenTheAwardsInTurnAndThenLetThePlayerGoOn()
	{
		FEResultsScreen results = null;
		EngineHost.Build(() => results = Results());
		EngineHost.Step();
		// Every group 1 level gets 200, above each first target of 100, which leads to the
		// group-wide star award checked later.
		foreach (TFLevelDefinition level in TFLevelManager.Instance.GetArea(1, TFLevelManager.AreaType.group1).Levels) level.SetScore(200, 0f, 0f, 0, new int[0]);
		// Ann challenged the current level (group 1's first); the dialog checks that level's challenges.
		new DChallengeBase(TFLevelManager.Instance.CurrentLevel.challenges, new User { name = "Ann" }, 100, 40);
		GameObject.Find("3").GetComponent<TestMission>().Complete();
		GameObject.Find("4").GetComponent<TestMission>().Complete();
		// Left at 2 of 3, so the third slot's bar reads 2 of 3 and its FSM sends no completion
		// event.
		GameObject.Find("5").GetComponent<TestMission>().amount = 2f;
		results.totalScore = 300;
		// Entering fills the three slots from the active missions 3, 4 and 5, and the results
		// buttons stay hidden until the flow ends.
		results.SendMessage("OnEnter");
		TFResultsScreenChallenges c = results.challenges;
		Assert.Equal(new[] { "Do trick 3", "Do trick 4", "Do trick 5" }, new[] { c.challenge1Text.Text, c.challenge2Text.Text, c.challenge3Text.Text });
		Assert.True(c.missionsProgress[2].CurrentValue == 2f && c.missionsProgress[2].Max == 3f);
		Assert.False(results.buttons.activeSelf);

		// The score HUD's FSM shows the missions; each completed one's FSM plays its animation.
		SetVar(c.ScoreHUDFsm, "missionsVisible", true);
		// Only the first completed mission animates at first; the second one's new text appears
		// only after the first's isAnimating is cleared, so the animations run one at a time.
		Assert.Equal("GameMgrcompleteMission", Assert.Single(c.challenge1Fsm.SentEvents));
		Assert.Equal("Do trick 6", c.challenge1Fsm.FsmVariables.GetFsmString("newChallenge").Value);
		SetVar(c.challenge1Fsm, "isAnimating", false);
		Assert.Equal("Do trick 7", c.challenge2Fsm.FsmVariables.GetFsmString("newChallenge").Value);
		// Completed missions 3 and 4 are saved as awarded; mission 5 is not.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { TDPlayerPrefs.GetInt("Challenge_B0C3"), TDPlayerPrefs.GetInt("Challenge_B0C4"), TDPlayerPrefs.GetInt("Challenge_B0C5") });
		SetVar(c.challenge2Fsm, "isAnimating", false);

		// The fifth mission done: the mission award, then the group's first star on every level.
		Assert.Equal(Language.Get("MissionAward"), results.awardPopUp.message.Text);
		// Steps a second, then taps slot 0 at x 288 to take the mission award.
		EngineHost.StepSeconds(1f);
		Tap(288f);
		// The star award follows the mission award, and the third mission, left at 2 of 3, has
		// still sent no event.
		Assert.True(EngineHost.StepUntil(() => results.awardPopUp.message.Text.StartsWith("One star on every jump of Series 1 Group 1"), 300));
		Assert.Empty(c.challenge3Fsm.SentEvents);
		EngineHost.StepSeconds(1f);
		Tap(288f);
		// A total of 300 against Ann's 100 gives the margin of 200 in the dialog text.
		Assert.True(EngineHost.StepUntil(() => results.rechallengeDialog.message.Text.Contains("You beat Ann's challenge by 200"), 300));
		// Answering the dialog ends the chain: the results buttons come back and missionsComplete
		// is set.
		results.rechallengeDialog.SendMessage("OnAnswer1");
		Assert.True(EngineHost.StepUntil(() => results.buttons.activeSelf, 300));
		Assert.True(c.resultsScreenFSM.FsmVariables.GetFsmBool("missionsComplete").Value);
		// The run awards 30 XP, the same amount the XP test below sees lift 70 to level 2 with 20
		// left over.
		Assert.Equal(30f, FEXPBar.GetXP(), 3);
		Assert.True(FEInfoBar.GetCoins() >= 40);
		AssertNoExceptions();
	}

	[Fact]
	public void TheMissionAwardSpinsAPressStopsASlotAndTheReleasePaysWhatItShows()
	{
		FEMissionAward award = null;
		EngineHost.Build(() => award = Results().awardPopUp);
		EngineHost.Step();
		// Opens the pop-up with its slots spinning; the loop samples slot 0's amount and icon each
		// frame to see that they change.
		award.Show(null, 7, 7, "Pick", string.Empty, 1);
		HashSet<string> seen = new HashSet<string>();
		for (int i = 0; i < 30; i++) { EngineHost.Step(); seen.Add(award.buttons[0].multiplierText.Text + award.buttons[0].icon.Bitmap.GetInstanceID()); }
		Assert.True(seen.Count > 1);
		// Presses slot 2 at x 672 and holds it. The slot stops, and a second later it still shows
		// the same amount and icon.
		Pointer(672f, 320f, true);
		string shown = award.buttons[2].multiplierText.Text;
		TDBitmap icon = award.buttons[2].icon.Bitmap;
		EngineHost.StepSeconds(1f);
		Assert.True(shown == award.buttons[2].multiplierText.Text && icon == award.buttons[2].icon.Bitmap);
		// The release pays what the slot showed, and the icon says which prize it is. The coin
		// bitmap pays its amount in coins, the cash bitmap pays 1 of the second currency, and any
		// other icon is a power-up whose type is its index in the manager's bitmaps array.
		Pointer(672f, 320f, false);
		int type = System.Array.IndexOf(TFPowerUpManager.Instance.bitmaps, icon);
		if (icon == award.coinBitmap) Assert.Equal(int.Parse(shown), FEInfoBar.GetCoins());
		else if (icon == award.cashBitmap) Assert.Equal(1, FEInfoBar.GetCoins2());
		else Assert.Equal(int.Parse(shown), TFPowerUpManager.Instance.GetNumPowerUpsOwned((TFPowerUpBase.powerUpType)type));
		AssertNoExceptions();
	}

	[Fact]
	public void AwardingXPRaisesTheLevelAndBarAndALevelUpShowsItsAwardAndTheStuntItUnlocks()
	{
		// Saved before building, so the XP bar starts at 70 of level 1's 80.
		TDPlayerPrefs.SetFloat("PlayerXP", 70f);
		FEResultsScreen results = null;
		EngineHost.Build(() => results = Results());
		EngineHost.Step();
		results.totalScore = 300;
		results.SendMessage("OnEnter");
		FEXPBar xp = FEXPBar.Instance;
		Assert.True(xp.lvlText.Text == "Level 1" && xp.xpSlider.CurrentValue == 70f && xp.xpSlider.Max == 80f);
		bool done = false;
		// Returns true here, and calls back only after the level-up award and the unlock question
		// have been answered, as the steps below show.
		Assert.True(results.AwardXP(() => done = true));
		Assert.True(EngineHost.StepUntil(() => results.awardPopUp.message.Text == Language.Get("LevelUpAward"), 300));
		Assert.Equal("Level 2", xp.lvlText.Text);
		EngineHost.StepSeconds(1f);
		Tap(288f);
		Assert.True(EngineHost.StepUntil(() => FEQuestion.Instance.IsOpen(), 300));
		Assert.Equal("New stunt unlocked: No Hander!\nLearn it in the shop.", FEQuestion.Instance.questionText.Text);
		FEQuestion.Instance.Answer(2);
		Assert.True(EngineHost.StepUntil(() => done, 300));
		// 70 plus the run's 30 makes 100; taking away level 1's 80 leaves 20 of level 2's 100.
		Assert.True(xp.xpSlider.CurrentValue == 20f && xp.xpSlider.Max == 100f);
		// A second call is expected to return false, even with a null callback.
		Assert.False(results.AwardXP(null));
		AssertNoExceptions();
	}

	static TFJumpStats.ScoreElement Line(string name, int score, int times) { return new TFJumpStats.ScoreElement { name = name, baseScore = score, multiplier = times }; }

	[Fact]
	public void TheScoreListRevealsItsLinesOneByOneAndSetsTheRunningTotal()
	{
		FEScoresList list = null;
		EngineHost.Build(() => {
			Gui();
			list = Make("Scores", null, typeof(TFPages), typeof(FEScoresList), typeof(PlayMakerFSM)).GetComponent<FEScoresList>();
			list.GetComponent<TFPages>().numPagesVisibleAtOnce = 3;
			list.scoreChangeFSM = list.GetComponent<PlayMakerFSM>();
			list.cameraMask = Add<UtilsCameraMask>("Mask");
			for (int i = 0; i < 4; i++)
			{
				FEScoreListEntry line = Add<FEScoreListEntry>("Line" + i, list.transform);
				line.transform.localPosition = new Vector3(0f, -i, 0f);
				line.text = Text("Text", line.transform); line.icon = Add<TDQStretch>("Icon", line.transform);
			}
		});
		EngineHost.Step();
		list.BeginShowingScores(new List<TFJumpStats.ScoreElement> { Line("Backflip", 500, 2), Line("Wheelie", 300, 1), Line("Landing", 100, 1) });
		List<string> seen = new List<string>();
		// Records each distinct state of the running total and the active line texts over 30
		// frames, in order of first sight.
		for (int frame = 0; frame < 30; frame++)
		{
			EngineHost.Step();
			string shown = list.scoreChangeFSM.FsmVariables.GetFsmFloat("scoreCurrentTar").Value + ":";
			foreach (Transform line in list.transform) if (line.gameObject.activeSelf) shown += line.GetComponent<FEScoreListEntry>().text.Text + ",";
			if (!seen.Contains(shown)) seen.Add(shown);
		}
		// 500x2 gives 1000, then +300 gives 1300 and +100 gives 1400, with one line revealed per
		// step.
		Assert.Equal(new[] { "0:", "1000:Backflip 500x2,", "1300:Backflip 500x2,Wheelie 300,", "1400:Backflip 500x2,Wheelie 300,Landing 100," }, seen);
		Assert.True(list.scoreChangeFSM.FsmVariables.GetFsmBool("scoreFinishedAddingElements").Value);
		// Shown again while the first line still slides in: it slides in again, to where it was laid out.
		Transform first = list.transform.GetChild(0).GetComponent<FEScoreListEntry>().text.transform;
		for (int i = 0; i < 2; i++) { list.BeginShowingScores(list.scoreElements); EngineHost.Step(4); }
		float x = first.localPosition.x;
		EngineHost.Step();
		// The restart moves the text out again, more than a unit right of where it stood, and 10
		// frames later it is back at x 0.
		Assert.True(first.localPosition.x > x + 1f);
		EngineHost.Step(10);
		Assert.Equal(0f, first.localPosition.x);
		AssertNoExceptions();
	}

	/// <summary>
	/// A run as the game scene holds it: the game with the rider's centre at x 5, the jump stats,
	/// the HUD, the results screen counting coins, and a coin among the level's collectables.
	/// </summary>
	static TFGameHUD Run()
	{
		Make("Sound", null, typeof(TFSoundMgr));
		TFGameMgr game = Add<TFGameMgr>("Game");
		// The rider's centre starts at x 5, and the distance is measured from there.
		game.steveCenter = Make("SteveCenter");
		game.steveCenter.transform.position = new Vector3(5f, 0f, 0f);
		Make("JumpStats", null, typeof(TFJumpStats));
		Make("Results", null, typeof(FEResultsScreen));
		TFGameHUD hud = Add<TFGameHUD>("HUD");
		hud.coins = Text("Coins", hud.transform);
		hud.distance = Text("Distance", hud.transform);
		GameObject coin = Make("Coin", Make("Collectables", null, typeof(EndlessCollectables)).transform, typeof(BoxCollider), typeof(EndlessCoins));
		coin.GetComponent<EndlessCoins>().rotateMe = coin.transform;
		// The bike collider sits on layer 30 under the rider's centre; the coin test shows that a
		// collider without these is ignored.
		Make("Bike", game.steveCenter.transform, typeof(BoxCollider)).layer = 30;
		return hud;
	}

	[Fact]
	public void TheHUDShowsTheCoinsPickedUpAndTheDistance()
	{
		TFGameHUD hud = null;
		EngineHost.Build(() => hud = Run());
		EngineHost.Step();
		GameObject.Find("Coin").SendMessage("OnTriggerEnter", GameObject.Find("Bike").GetComponent<Collider>());
		// Going from x 5 to 17.9 is 12.9 units, shown as "12m", so the distance is cut down to
		// whole metres.
		TFGameMgr.Instance.steveCenter.transform.position = new Vector3(17.9f, 0f, 0f);
		EngineHost.Step();
		Assert.Equal(new[] { "1", "12m" }, new[] { hud.coins.Text, hud.distance.Text });
		AssertNoExceptions();
	}

	[Fact]
	public void AnEndlessCoinPickedUpShrinksSoundsCountsAndComesBackOnALevelReset()
	{
		EngineHost.Build(() => Run());
		EngineHost.Step();
		GameObject coin = GameObject.Find("Coin");
		Collider bike = GameObject.Find("Bike").GetComponent<Collider>();
		// A non-bike collider is ignored, and a second bike hit on a collected coin is not counted
		// again, which leaves 1 coin.
		coin.SendMessage("OnTriggerEnter", Add<BoxCollider>("Rock"));
		coin.SendMessage("OnTriggerEnter", bike);
		coin.SendMessage("OnTriggerEnter", bike);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Vector3.zero, coin.transform.localScale);
		Assert.Equal("CoinAccent", coin.GetComponentInChildren<AudioObject>().audioID);
		Assert.Equal(1, FEInfoBar.GetCoins());
		// Restarting the level restores the coin's scale and makes it collectable again, which
		// takes the count to 2.
		TFGameMgr.Instance.SendMessage("RestartLevel");
		Assert.Equal(Vector3.one, coin.transform.localScale);
		coin.SendMessage("OnTriggerEnter", bike);
		Assert.Equal(2, FEInfoBar.GetCoins());
		AssertNoExceptions();
	}

	[Fact]
	public void ADangerAheadShowsItsMarkerWithTheDistanceAndIcon()
	{
		EndlessDanger marker = null;
		TDBitmap icon = ScriptableObject.CreateInstance<TDBitmap>();
		EngineHost.Build(() => {
			Gui();
			Add<TFGameMgr>("Game").gameCamera = Add<Camera>("GameCamera");
			Make("Steve");
			GameObject rock = Make("Rock", null, typeof(EndlessDangerChild));
			rock.tag = "Danger";
			// At x 47.5 the rock is expected to show as 40m, with its own icon and no exclamation.
			rock.transform.position = new Vector3(47.5f, 0f, 0f);
			rock.GetComponent<EndlessDangerChild>().dangerIcon = icon;
			marker = Add<EndlessDanger>("DangerMarker");
			marker.distanceText = Text("Distance", marker.transform);
			marker.exclamation = Text("Exclamation", marker.transform);
			marker.dangerIconObj = Add<TDQStretch>("Icon", marker.transform);
		});
		EngineHost.Step();
		Assert.Equal(Vector3.one, marker.transform.localScale);
		Assert.Equal("40m", marker.distanceText.Text);
		Assert.True(marker.dangerIconObj.Bitmap == icon && !marker.exclamation.enabled);
		AssertNoExceptions();
	}

	[Fact]
	public void ARiderBodyPartThatHitsSomethingIsReportedButTheLegWeightIsNot()
	{
		GameObject head = null, weight = null;
		Collider ground = null, zone = null;
		EngineHost.Build(() => {
			Transform rider = Add<TFRider>("Rider").transform;
			head = Make("Head", rider, typeof(BoxCollider), typeof(TFTrigger));
			// The weight sits under "Leg Lower L", and its ground hit is not logged. The head
			// entering a trigger zone is not logged either; only the head hitting solid ground is.
			weight = Make("Weight", Make("Leg Lower L", rider).transform, typeof(BoxCollider), typeof(TFTrigger));
			ground = Add<BoxCollider>("Ground");
			zone = Add<BoxCollider>("Zone");
			zone.isTrigger = true;
		});
		EngineHost.Step();
		weight.SendMessage("OnTriggerEnter", ground);
		head.SendMessage("OnTriggerEnter", zone);
		Assert.DoesNotContain(EngineHost.Logs, line => line.StartsWith("Rider's"));
		head.SendMessage("OnTriggerEnter", ground);
		Assert.Contains("Rider's Head hit Ground", EngineHost.Logs);
		AssertNoExceptions();
	}

	[Fact]
	public void APowerUpButtonShowsCostOwnedAndLockAsksItsIntroOnceAndToggles()
	{
		FEPowerUpButton slow = null, boost = null;
		System.Action build = () => EngineHost.Build(() => {
			FrontEnd();
			Transform screen = Add<FEPowerUpScreen>("PowerUpSelect").transform;
			for (int i = 0; i < 2; i++)
			{
				FEPowerUpButton b = Make("PowerUp" + i, screen, typeof(BoxCollider), typeof(FEPowerUpButton)).GetComponent<FEPowerUpButton>();
				b.powerUp = i == 0 ? TFPowerUpBase.powerUpType.slow : TFPowerUpBase.powerUpType.boost;
				// Slow sits at x 0 (screen 480) and boost at 3 units (screen 672).
				b.transform.localPosition = new Vector3(3f * i, 0f, 0f);
				b.costText = Text("Cost", b.transform); b.ownedText = Text("Owned", b.transform); b.icon = Add<TDQStretch>("Icon", b.transform);
				b.highlight = Make("Highlight", b.transform); b.allowed = Make("NotAllowed", b.transform); b.locked = Make("Locked", b.transform);
				if (i == 0) slow = b; else boost = b;
			}
		});
		build();
		// Two slow power-ups are owned before the first frame, while boost stays locked with its
		// owned count hidden.
		TFPowerUpManager.Instance.RewardPowerUps(TFPowerUpBase.powerUpType.slow, 2);
		EngineHost.Step();
		Assert.Equal(new[] { "50", "2" }, new[] { slow.costText.Text, slow.ownedText.Text });
		Assert.True(!slow.locked.activeSelf && boost.locked.activeSelf && !boost.ownedText.gameObject.activeSelf);
		Assert.Equal(Language.Get("IntroPU_slow"), FEQuestion.Instance.questionText.Text);
		Assert.True(slow.highlight.activeSelf);
		FEQuestion.Instance.Answer(1);
		EngineHost.StepSeconds(1f);
		// Once the question is answered and a second passes, tapping slow deselects it and tapping
		// again reselects it. Tapping the locked boost then leaves slow selected.
		Tap(480f);
		Assert.False(slow.highlight.activeSelf);
		Tap(480f);
		Tap(672f);
		Assert.True(slow.highlight.activeSelf && !boost.highlight.activeSelf);
		// After Reset and a rebuild, the intro question stays closed.
		EngineHost.Reset();
		build();
		EngineHost.Step();
		Assert.False(FEQuestion.Instance.IsOpen());
		// Selecting with no highlight object must not throw, which AssertNoExceptions checks.
		boost.highlight = null;
		boost.Selected = true;
		AssertNoExceptions();
	}
}
