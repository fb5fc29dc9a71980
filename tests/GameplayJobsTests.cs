/*
 * Tests of gameplay components set up in code: handlebars chosen from the saved bike, a
 * fall-on-head mission, a player stat display, the cliff tree, and collectables reset on restart.
 * Bikes builds the bike manager with four bike definitions. ShrunkCollectable lets the restart
 * test see a reset by restoring full scale. Collisions are sent as messages, with a Collision
 * built by HitBy.
 */
using UnityEngine;
using Xunit;

/// <summary>A collectable of a level that shows again (full size) when it is reset.</summary>
public class ShrunkCollectable : EndlessCollectableBase
{
	/// <summary>
	/// The override only restores scale, so the test can tell reset coins from ones still at zero
	/// scale.
	/// </summary>
	protected override void DoReset(object timeObj = null) { transform.localScale = Vector3.one; }
}

public class GameplayJobsTests : GameTest
{
	/// <summary>The bike manager as its scene holds it, with bikes 0 to 3 as children.</summary>
	static TFBikeManager Bikes()
	{
		// Ids 0 to 3 follow the child order, and each bike gets empty stats and no parts.
		GameObject mgr = Make("Bikes", null, typeof(TFBikeManager));
		for (int id = 0; id < 4; id++)
		{
			TFBikeDefinition bike = Make("Bike" + id, mgr.transform).AddComponent<TFBikeDefinition>();
			bike.id = id;
			bike.stats = new TFBikeDefinition.BikeStats();
			bike.parts = new TFBikeDefinition.BikePart[0];
		}
		return mgr.GetComponent<TFBikeManager>();
	}

	/// <summary>
	/// Wraps the other object's collider in a Collision, for sending as OnCollisionEnter.
	/// </summary>
	static Collision HitBy(GameObject other) { return new Collision { collider = other.GetComponent<Collider>() }; }

	[Fact]
	public void TheHandlebarsOfTheSavedBikeAreShown()
	{
		// Bike 2 is saved as current before the scene is built, and SetupHandleBars then shows
		// only the dirt bike handles.
		TDPlayerPrefs.SetInt("BikeCurrent", 2);
		TFHandleBars bars = null;
		EngineHost.Build(() => {
			Bikes();
			bars = Make("HandleBars").AddComponent<TFHandleBars>();
			bars.mopedHandles = Make("Moped", bars.transform);
			bars.pitBikeHandles = Make("PitBike", bars.transform);
			bars.dirtBikeHandles = Make("DirtBike", bars.transform);
			Make("Grip", bars.dirtBikeHandles.transform);
			bars.classicBikeHandles = Make("Classic", bars.transform);
		});
		EngineHost.Step();
		bars.SetupHandleBars();
		// GameObject.Find returns only active objects, so finding Grip shows that its parent is
		// active in the hierarchy.
		Assert.True(bars.dirtBikeHandles.activeSelf && GameObject.Find("Grip"));
		Assert.False(bars.mopedHandles.activeSelf || bars.pitBikeHandles.activeSelf || bars.classicBikeHandles.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void ARockOnTheRidersHeadCompletesTheFallOnHeadMission()
	{
		TFChallengeMgr missions = null;
		GameObject head = null, rock = null, branch = null;
		EngineHost.Build(() => {
			Bikes();
			TFChallangeObjectFallOnHead onHead = Make("Level").AddComponent<TFChallangeObjectFallOnHead>();
			onHead.objectTagName = "Rock";
			missions = Make("Missions").AddComponent<TFChallengeMgr>();
			missions.challenges = new TFChallengeBase[] { onHead };
			head = Make("Head", null, typeof(TFRagdollHead));
			rock = Make("Rock", null, typeof(BoxCollider));
			rock.tag = "Rock";
			branch = Make("Branch", null, typeof(BoxCollider));
		});
		EngineHost.Step();
		Assert.Equal("Get hit on the head by a falling rock", missions.GetChallengeString(0));
		// A hit by an untagged object leaves the mission open. Only the Rock-tagged collider
		// completes it, at 1 of 1.
		head.SendMessage("OnCollisionEnter", HitBy(branch));
		Assert.False(missions.IsActiveChallengeCompleted(0));
		head.SendMessage("OnCollisionEnter", HitBy(rock));
		float amount, total;
		missions.GetChallengeProgress(0, out amount, out total);
		Assert.True(missions.IsActiveChallengeCompleted(0) && amount == 1 && total == 1);
		AssertNoExceptions();
	}

	[Fact]
	public void APlayerStatShowsItsNameAndSavedValue()
	{
		FEInfoBar.AwardCoins(250);
		FEPlayerStat stat = null;
		EngineHost.Build(() => {
			stat = Make("Stat").AddComponent<FEPlayerStat>();
			stat.title = Make("Title", stat.transform).AddComponent<CCText>();
			stat.statValue = Make("Value", stat.transform).AddComponent<CCText>();
			stat.type = TFPlayerStats.StatType.Coins;
		});
		EngineHost.Step();
		Assert.Equal(new[] { "Coins", "250" }, new[] { stat.title.Text, stat.statValue.Text });
		AssertNoExceptions();
	}

	[Fact]
	public void TheCliffTreeLetsTheBikeThroughAfterAHitUntilARockLeavesOrTheLevelRestarts()
	{
		GameObject tree = null, rock = null;
		TFGameMgr game = null;
		EngineHost.Build(() => {
			game = Add<TFGameMgr>("Game");
			tree = Make("Cliff Tree", null, typeof(BoxCollider), typeof(CliffTree));
			Make("Leaf Particles", tree.transform, typeof(ParticleSystem));
			rock = Make("Falling Rock", null, typeof(BoxCollider));
		});
		EngineHost.Step();
		Collider solid = tree.GetComponent<Collider>();
		// A rock hit turns the tree's collider into a trigger and plays the leaf particles.
		tree.SendMessage("OnCollisionEnter", HitBy(rock));
		Assert.True(solid.isTrigger && GameObject.Find("Leaf Particles").GetComponent<ParticleSystem>().isPlaying);
		// The rock leaving the trigger makes the tree solid again.
		tree.SendMessage("OnTriggerExit", rock.GetComponent<Collider>());
		Assert.False(solid.isTrigger);
		// After a second hit, RestartLevel sent to the game manager also makes the tree solid.
		tree.SendMessage("OnCollisionEnter", HitBy(rock));
		game.SendMessage("RestartLevel");
		Assert.False(solid.isTrigger);
		AssertNoExceptions();
	}

	[Fact]
	public void TheCollectablesComeBackWhenTheLevelRestarts()
	{
		GameObject coins = null;
		TFGameMgr game = null;
		EngineHost.Build(() => {
			game = Add<TFGameMgr>("Game");
			coins = Make("Coins", null, typeof(EndlessCollectables));
			// Both coins start at zero scale, as if collected.
			for (int i = 0; i < 2; i++) Make("Coin" + i, coins.transform, typeof(ShrunkCollectable)).transform.localScale = Vector3.zero;
		});
		EngineHost.Step();
		// After RestartLevel, every coin is back to scale one.
		game.SendMessage("RestartLevel");
		foreach (Transform coin in coins.transform) Assert.Equal(Vector3.one, coin.localScale);
		AssertNoExceptions();
	}
}
