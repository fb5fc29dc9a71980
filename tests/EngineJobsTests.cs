/*
 * Unit tests for engine-facing game components, each driven through EngineHost. Objects are made
 * inside EngineHost.Build, frames are advanced with Step or StepSeconds, and physics and trigger
 * events are stood in for by SendMessage. Each test checks one component's visible effect, such as
 * a singleton registry entry, survival across a level load, a rolling average, a shadow placement,
 * or an object hidden by product or platform. Unity's overloaded null test is used throughout, so
 * an object compared with null or used as a bool reads as gone once the engine has destroyed it.
 */
using UnityEngine;
using Xunit;

public class EngineJobsTests : GameTest
{
	/// <summary>
	/// Creates a UtilsPrefabSingleton registered under name. singletonName is set by reflection in
	/// the same Build callback as the AddComponent, and the duplicate test below depends on that
	/// name. The returned reference compares equal to null when this copy was destroyed.
	/// </summary>
	static UtilsPrefabSingleton Singleton(string name)
	{
		UtilsPrefabSingleton s = null;
		EngineHost.Build(() => {
			s = Make(name).AddComponent<UtilsPrefabSingleton>();
			EngineHost.SetField(s, "singletonName", name);
		});
		return s;
	}

	[Fact]
	public void PrefabSingletonKeepsOneLiveInstancePerName()
	{
		UtilsPrefabSingleton first = Singleton("UIUser");
		UtilsPrefabSingleton second = Singleton("UIUser");
		// The second copy under the same name is destroyed, while the registry still maps the name
		// to the first.
		Assert.True(second == null);
		Assert.Same(first, UtilsPrefabSingleton.instances["UIUser"]);
		// Destroying the registered instance removes its name from the registry.
		Object.DestroyImmediate(first.gameObject);
		Assert.False(UtilsPrefabSingleton.instances.ContainsKey("UIUser"));
	}

	[Fact]
	public void KeptObjectSurvivesLevelLoadUntilUnloaded()
	{
		UtilsKeepLoaded kept = null;
		GameObject plain = null;
		// Front holds one object with UtilsKeepLoaded and one without, and Game holds only
		// GameRoot.
		EngineHost.RegisterScene("Front", () => { kept = Add<UtilsKeepLoaded>("Kept"); plain = Make("Plain"); });
		EngineHost.RegisterScene("Game", () => Make("GameRoot"));
		Application.LoadLevel("Front");
		EngineHost.Step();
		Application.LoadLevel("Game");
		EngineHost.Step();
		// After Game loads, Plain has gone with Front, but Kept remains beside GameRoot.
		Assert.True(kept && plain == null && GameObject.Find("GameRoot"));
		// Kept is gone once a frame has run after Unload.
		kept.Unload();
		EngineHost.Step();
		Assert.True(kept == null);
	}

	[Fact]
	public void TextureManagerMapsPathsToGuidsAndLogsMissingOnes()
	{
		// A path with its folder and extension maps to its GUID. A bare name in different case
		// finds none: it returns null and writes the error line to the log.
		Assert.Equal("cc682b6a458cadf488eaaac8216bf53e", TFTextureManager.Instance.GetGUID("Crowd/Crowd_head02.png"));
		Assert.Null(TFTextureManager.Instance.GetGUID("Crowd_Head02"));
		Assert.Contains("Error: Did not find GUID for texture Crowd_Head02", EngineHost.Logs);
	}

	[Fact]
	public void RollingAveragesSkipTheNewestSamples()
	{
		// The expected values match a window of four that Start fills with 2 and that averages all
		// but the newest sample. After adding 6 the window is 2,2,2,6, so the average is 2. After
		// adding 10 it is 2,2,6,10, so the average is (2+2+6)/3.
		UtilsRollingAverage.RAFloat f = new UtilsRollingAverage.RAFloat(4, 1);
		f.Start(2f);
		Assert.Equal(2f, f.Average, 4);
		f.Add(6f);
		Assert.Equal(2f, f.Average, 4);
		f.Add(10f);
		Assert.Equal(10f / 3f, f.Average, 4);
		// With the two newest samples skipped, the window goes from 1,1,1,1 to 1,3,0,0, which
		// averages (1+3)/2 = 2 on each axis.
		UtilsRollingAverage.RAVector3 v = new UtilsRollingAverage.RAVector3(4, 2);
		v.Start(Vector3.one);
		v.Add(new Vector3(3f, 3f, 3f));
		v.Add(Vector3.zero);
		v.Add(Vector3.zero);
		Assert.Equal(2f, v.Average.x, 4);
	}

	[Fact]
	public void OsVersionIsParsedFromTheSystemString()
	{
		EngineHost.OperatingSystem = "iPhone OS 7.1.2";
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// A device whose locale writes decimals with a comma.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		// 7.1.2 yields 7.1 because only the major and minor parts count, and the expected value
		// holds under the comma-decimal locale.
		try { Assert.Equal(7.1f, UtilsOsVersion.GetVersion(), 3); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void TreeShadowsArePlacedAndCleared()
	{
		TreeShadows trees = null;
		Transform palm = null, oak = null;
		EngineHost.Build(() => {
			trees = Make("Trees").AddComponent<TreeShadows>();
			palm = Make("Palm 1").transform;
			oak = Make("Oak").transform;
			palm.position = new Vector3(4f, 1f, 5f);
			trees.treeTransforms = new[] { palm, oak };
			trees.treeShadowObjects = new[] { Make("RoundShadow"), Make("PalmShadow") };
		});
		EngineHost.Step();
		// Shadows are picked by tree name: Palm 1 gets PalmShadow (the second prefab) and Oak gets
		// RoundShadow (the first), each as the tree's child.
		trees.PlaceTreeShadows();
		Assert.Equal("PalmShadow(Clone)", palm.GetChild(0).name);
		// The palm at (4, 1, 5) gets its shadow at (4, 1, 0), so x and y follow the tree and z is
		// set to zero.
		Assert.Equal(new Vector3(4f, 1f, 0f), palm.GetChild(0).position);
		Assert.Equal("RoundShadow(Clone)", oak.GetChild(0).name);
		// Branch is not a shadow, yet ClearTreeShadows removes it too, leaving both trees with no
		// children.
		Make("Branch", oak);
		trees.ClearTreeShadows();
		Assert.Equal(0, palm.childCount);
		Assert.Equal(0, oak.childCount);
	}

	[Fact]
	public void IceIsDestroyedAfterTheFirstRigidbodyHit()
	{
		GameObject ice = Make("Ice", null, typeof(DestroyOnCollision));
		GameObject bike = Make("Bike", null, typeof(Rigidbody));
		EngineHost.Step(10);
		// A collision with no rigidbody is ignored, and the ice is still there ten frames later.
		ice.SendMessage("OnCollisionEnter", new Collision());
		EngineHost.Step(10);
		Assert.True(ice);
		// A hit by a rigidbody starts the removal: the ice lasts four more frames and is destroyed
		// on the fifth.
		ice.SendMessage("OnCollisionEnter", new Collision { rigidbody = bike.GetComponent<Rigidbody>() });
		EngineHost.Step(4);
		Assert.True(ice);
		EngineHost.Step();
		Assert.True(ice == null);
	}

	[Fact]
	public void PigeonTakesOffWhenStartled()
	{
		GameObject pigeon = Make("Pigeon", null, typeof(Animation), typeof(BoxCollider), typeof(PigeonScript));
		Animation anim = pigeon.GetComponent<Animation>();
		anim.AddClip(new AnimationClip { length = 0.5f }, "Takeoff");
		anim.AddClip(new AnimationClip { wrapMode = WrapMode.Loop }, "Flying");
		anim.AddClip(new AnimationClip { wrapMode = WrapMode.Loop }, "Idle");
		// The trigger starts Takeoff and disables the box collider.
		pigeon.SendMessage("OnTriggerEnter");
		Assert.True(anim.IsPlaying("Takeoff"));
		Assert.False(pigeon.GetComponent<BoxCollider>().enabled);
		// One second outlasts the 0.5 second Takeoff clip. By then Flying is playing and the
		// pigeon has moved up and along positive x, and Reset brings back Idle with the collider
		// enabled.
		EngineHost.StepSeconds(1f);
		Assert.True(anim.IsPlaying("Flying"));
		Assert.True(pigeon.transform.position.x > 0f && pigeon.transform.position.y > 0f);
		pigeon.GetComponent<PigeonScript>().Reset();
		Assert.True(anim.IsPlaying("Idle") && pigeon.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void CameraFlashesEmitFromEntryUntilReset()
	{
		CameraFlashes flashes = Make("Crowd").AddComponent<CameraFlashes>();
		flashes.cameraFlashEmitters = new[] { Make("Flash").AddComponent<ParticleSystem>() };
		flashes.cameraFlashEmitters[0].enableEmission = false;
		// Entering the trigger turns emission on for the listed emitter, and Reset turns it off
		// again.
		flashes.SendMessage("OnTriggerEnter");
		Assert.True(flashes.cameraFlashEmitters[0].enableEmission);
		flashes.Reset();
		Assert.False(flashes.cameraFlashEmitters[0].enableEmission);
	}

	[Fact]
	public void BikeIsPushedUpOnlyBelowTheWater()
	{
		GameObject sunk = Make("Sunk", null, typeof(Rigidbody), typeof(BuoyancyForBike));
		GameObject dry = Make("Dry", null, typeof(Rigidbody), typeof(BuoyancyForBike), typeof(UtilsSetInertiaTensor));
		// Only Sunk, at y -2, gains upward velocity within three frames, while Dry at y 2 stays at
		// rest.
		sunk.transform.position = new Vector3(0f, -2f, 0f);
		dry.transform.position = new Vector3(0f, 2f, 0f);
		EngineHost.Step(3);
		Assert.True(sunk.GetComponent<Rigidbody>().velocity.y > 0f);
		Assert.Equal(0f, dry.GetComponent<Rigidbody>().velocity.y);
		// The inertia setter with its flag off leaves the computed tensor alone.
		Assert.Equal(Vector3.one, dry.GetComponent<Rigidbody>().inertiaTensor);
	}

	[Fact]
	public void BackgroundSpinsAndCopiesTheCommonSpinner()
	{
		SpinningBackground common = null, copy = null;
		EngineHost.Build(() => {
			common = Make("Common").AddComponent<SpinningBackground>();
			common.gameObject.tag = "CommonBackgroundSpinner";
			common.realTime = false;
			copy = Make("Copy").AddComponent<SpinningBackground>();
			copy.copyRotation = true;
		});
		// With realTime off, the spin follows game time. After one second z reads 357, which is
		// minus 3 degrees wrapped into 0 to 360. The copyRotation object matches the tagged
		// spinner's rotation exactly.
		EngineHost.StepSeconds(1f);
		Assert.Equal(357f, common.transform.localEulerAngles.z, 1);
		Assert.Equal(common.transform.localRotation, copy.transform.localRotation);
	}

	[Fact]
	public void ProductAndPlatformHiding()
	{
		GameObject santaOnly = null, other = null, notAndroid = null;
		EngineHost.Build(() => {
			santaOnly = Make("NotInSanta");
			// The test expects the object that disables itself in Santa to hide and the one that
			// disables itself in Eddie to stay active.
			santaOnly.AddComponent<ProductShowHide>().disableInProducts = new[] { ProductShowHide.Products.Santa };
			other = Make("NotInEddie");
			other.AddComponent<ProductShowHide>().disableInProducts = new[] { ProductShowHide.Products.Eddie };
			notAndroid = Make("iOSOnly");
			notAndroid.AddComponent<FEPlatformHide>().showOnAndroid = false;
		});
		Assert.False(santaOnly.activeSelf);
		Assert.True(other.activeSelf);
		Assert.False(notAndroid.activeSelf);
		// Under the default platform, FEPlatformHide with showOnAndroid off hides its object.
		// After switching to IPhonePlayer, a newly built one stays active.
		EngineHost.Platform = RuntimePlatform.IPhonePlayer;
		EngineHost.Build(() => (notAndroid = Make("OnIPhone")).AddComponent<FEPlatformHide>().showOnAndroid = false);
		Assert.True(notAndroid.activeSelf);
	}
}
