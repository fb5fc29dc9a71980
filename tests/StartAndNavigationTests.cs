/*
 * Checks screen showing and hiding, startup scene loading and navigation history by driving
 * EngineHost frame by frame or by seconds. ScreenRecorder appends each screen message, prefixed
 * with its object's name, to one static list. Log() drains that list, so each assertion sees only
 * the messages since the previous drain. Screen() builds every screen the same way, and tests tell
 * whether a screen is visible by checking its single child.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Records the screen messages that reach its object.</summary>
public class ScreenRecorder : MonoBehaviour
{
	/// <summary>
	/// Static and shared by every recorder, so messages from all screens interleave here in the
	/// order they arrive.
	/// </summary>
	public static readonly List<string> log = new List<string>();
	void OnEnter() { log.Add(name + ".OnEnter"); }
	void OnGainFocus() { log.Add(name + ".OnGainFocus"); }
	void OnLoseFocus() { log.Add(name + ".OnLoseFocus"); }
	void OnBeginLeave() { log.Add(name + ".OnBeginLeave"); }
	void OnLeave() { log.Add(name + ".OnLeave"); }
	void OnLeaveCompleted() { log.Add(name + ".OnLeaveCompleted"); }
}

public class StartAndNavigationTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this clears messages left over from earlier
	/// tests.
	/// </summary>
	public StartAndNavigationTests() { ScreenRecorder.log.Clear(); }

	/// <summary>A screen as its scene holds it: a root with UtilsScene, hidden until entered, and one child.</summary>
	static GameObject Screen(string name)
	{
		GameObject root = Make(name, null, typeof(ScreenRecorder));
		// startDisabled keeps the screen hidden until history enters it. The root's name is both
		// the prefix in the log and the name passed to GoTo and PopUp.
		root.AddComponent<UtilsScene>().startDisabled = true;
		// This child is what tests check with activeSelf to see whether the screen is showing.
		Make(name + "Content", root.transform);
		return root;
	}

	/// <summary>
	/// Copies the list and then clears it, so consecutive calls never repeat messages. Calling it
	/// without reading the result just discards what has been logged so far.
	/// </summary>
	static string[] Log() { string[] l = ScreenRecorder.log.ToArray(); ScreenRecorder.log.Clear(); return l; }

	[Fact]
	public void HidingAndShowingGivesBackWhatWasVisible()
	{
		UtilsShowHide showHide = null;
		GameObject shown = null, hidden = null, ownShowHide = null;
		EngineHost.Build(() => {
			showHide = Make("Root").AddComponent<UtilsShowHide>();
			shown = Make("Shown", showHide.transform);
			hidden = Make("Hidden", showHide.transform);
			hidden.SetActive(false);
			ownShowHide = Make("Own", showHide.transform, typeof(UtilsShowHide));
		});
		// Hiding deactivates ordinary children but leaves alone the root and any child that
		// carries its own UtilsShowHide.
		showHide.Hide(false);
		Assert.True(showHide.IsHidden && !shown.activeSelf && ownShowHide.activeSelf && showHide.gameObject.activeSelf);
		// Show brings back only what was active before the hide, so the child that started
		// inactive stays inactive.
		showHide.Show();
		Assert.True(!showHide.IsHidden && shown.activeSelf && !hidden.activeSelf);
		// A second Hide while already hidden must not record the all-hidden state; if it did, the
		// next Show would leave Shown inactive.
		showHide.Hide(false);
		showHide.Hide(false);
		showHide.Show();
		Assert.True(shown.activeSelf);
	}

	[Fact]
	public void StartLoadsTheScenesInOrderEntersTheFirstScreenAndClosesTheSplash()
	{
		int allLoadedEvents = 0, allLoadedCallbacks = 0, splashClosed = 0;
		System.Action onClosed = null;
		// The handler removes itself on its first call so the static event does not carry it into
		// later tests.
		onClosed = () => { splashClosed++; FirstScene.onSplashClosed -= onClosed; };
		FirstScene.onSplashClosed += onClosed;
		UtilsLoadScene.allUtilsLoadSceneLoadedEvent += () => allLoadedEvents++;
		EngineHost.RegisterScene("FirstScene", () => {
			GameObject root = Make("FirstScene", null, typeof(FirstScene), typeof(UIUpdate));
			// Loaders sit under the FirstScene root in this order. The checkpoints assert that
			// LevelDefinitions finishes loading before Menu starts.
			foreach (string scene in new[] { "LevelDefinitions", "Menu" })
				Make("Load " + scene, root.transform).AddComponent<UtilsLoadScene>().ScenePath = "Scenes/" + scene;
		});
		EngineHost.RegisterScene("LevelDefinitions", () => Make("LevelDefinitions").AddComponent<UtilsScene>());
		EngineHost.RegisterScene("Menu", () => Screen("Menu"));
		Application.LoadLevel(0);
		EngineHost.Step();
		// Registered after the first step and still expected to run exactly once, as the assertion
		// below checks.
		UtilsScene.CallWhenLoaded("ALLLOADED", data => allLoadedCallbacks++);
		Assert.True(EngineHost.StepUntil(() => FirstScene.IsSplashClosed(), 100));
		EngineHost.Step(3);
		Assert.Equal(new[] { "Load_LevelDefinitions", "Loaded_LevelDefinitions", "Load_Menu", "Loaded_Menu" }, CyneRen.checkpoints);
		// Scene names are matched without regard to case.
		Assert.True(UtilsScene.IsSceneLoaded("leveldefinitions") && UtilsScene.GetLoadedScene("MENU").name == "Menu");
		Assert.Equal(new[] { 1, 1, 1 }, new[] { allLoadedEvents, allLoadedCallbacks, splashClosed });
		// Each loader is destroyed once its scene has loaded.
		Assert.Empty(Resources.FindObjectsOfTypeAll(typeof(UtilsLoadScene)));
		Assert.Equal(new[] { "Menu.OnEnter", "Menu.OnGainFocus" }, Log());
		Assert.True(GameObject.Find("MenuContent"));
		// The loaded Menu root is reparented under the FirstScene root.
		Assert.Equal("FirstScene", UtilsScene.GetLoadedScene("MENU").transform.parent.name);
		AssertNoExceptions();
	}

	[Fact]
	public void GoToAndGoBackLeaveAndEnterAfterTheirDelaysWithInputOff()
	{
		GameObject menu = null, options = null;
		EngineHost.Build(() => { Make("UI", null, typeof(UIUpdate)); menu = Screen("Menu"); options = Screen("Options"); });
		EngineHost.Step();
		UtilsHistory history = UtilsHistory.Instance;
		history.GoTo("Menu");
		Assert.Equal(new[] { "Menu.OnEnter", "Menu.OnGainFocus" }, Log());
		// Menu loses focus and begins leaving at once. Input stays off through the half-second
		// delay, after which Menu's leave completes and Options enters in the same step.
		history.GoTo("Options", 0.5f, 0.5f);
		Assert.Equal(new[] { "Menu.OnLoseFocus", "Menu.OnBeginLeave" }, Log());
		Assert.False(UIUpdate.Instance.enabled);
		EngineHost.StepSeconds(0.5f);
		Assert.Equal(new[] { "Menu.OnLeave", "Menu.OnLeaveCompleted", "Options.OnEnter", "Options.OnGainFocus" }, Log());
		Assert.True(UIUpdate.Instance.enabled && options.transform.GetChild(0).gameObject.activeSelf && !menu.transform.GetChild(0).gameObject.activeSelf);
		Assert.Same(options, history.CurrentHistory());
		// With no delays given, the whole leave-and-enter sequence runs inside this call.
		history.GoBack();
		Assert.Equal(new[] { "Options.OnLoseFocus", "Options.OnBeginLeave", "Options.OnLeave", "Options.OnLeaveCompleted", "Menu.OnEnter", "Menu.OnGainFocus" }, Log());
		Assert.Same(menu, history.CurrentHistory());
	}

	[Fact]
	public void PopUpKeepsTheScreenBelowAndGoBackOnlyGivesItFocus()
	{
		GameObject menu = null;
		EngineHost.Build(() => { Make("UI", null, typeof(UIUpdate)); menu = Screen("Menu"); Screen("Dialog"); });
		EngineHost.Step();
		UtilsHistory.Instance.GoTo("Menu");
		Log();
		// A pop-up only takes focus from Menu; Menu is never left and its content stays active.
		UtilsHistory.Instance.PopUp("Dialog", 0f, 0f);
		Assert.Equal(new[] { "Menu.OnLoseFocus", "Dialog.OnEnter", "Dialog.OnGainFocus" }, Log());
		Assert.True(menu.transform.GetChild(0).gameObject.activeSelf);
		// Closing the pop-up gives Menu focus again without another OnEnter.
		UtilsHistory.Instance.GoBack();
		Assert.Equal(new[] { "Dialog.OnLoseFocus", "Dialog.OnBeginLeave", "Dialog.OnLeave", "Dialog.OnLeaveCompleted", "Menu.OnGainFocus" }, Log());
	}

	[Fact]
	public void GoToAScreenNotLoadedYetLoadsItAndEntersItOnArrival()
	{
		EngineHost.Build(() => { Make("UI", null, typeof(UIUpdate)); Screen("Menu"); });
		EngineHost.RegisterScene("Shop", () => Screen("Shop"));
		EngineHost.Step();
		UtilsHistory.Instance.GoTo("Menu");
		Log();
		// Shop is not loaded yet, so nothing is logged until it arrives; then Menu's leave and
		// Shop's entry happen together.
		UtilsHistory.Instance.GoTo("Shop");
		Assert.Empty(Log());
		EngineHost.Step(2);
		Assert.Equal(new[] { "Menu.OnLoseFocus", "Menu.OnBeginLeave", "Menu.OnLeave", "Menu.OnLeaveCompleted", "Shop.OnEnter", "Shop.OnGainFocus" }, Log());
		Assert.Equal("Shop", Current());
	}

	[Fact]
	public void ResetAndTransitionToRebuildsTheHistory()
	{
		EngineHost.Build(() => { Make("UI", null, typeof(UIUpdate)); Screen("Menu"); Screen("Options"); Screen("Shop"); });
		EngineHost.Step();
		UtilsHistory.Instance.GoTo("Shop");
		Log();
		// Only the last path segment is entered, with Menu placed below it in the history. Options
		// enters at once, while Shop's leave completes only after half a second.
		UtilsHistory.Instance.ResetAndTransitionTo("Menu/Options");
		Assert.Equal(new[] { "Shop.OnLoseFocus", "Shop.OnBeginLeave", "Options.OnEnter", "Options.OnGainFocus" }, Log());
		EngineHost.StepSeconds(0.5f);
		Assert.Equal(new[] { "Shop.OnLeave", "Shop.OnLeaveCompleted" }, Log());
		UtilsHistory.Instance.GoBack();
		Assert.Equal("Menu", Current());
		// ResetAndGoTo rebuilds the history from the path the same way, so GoBack lands on Shop.
		UtilsHistory.Instance.ResetAndGoTo("Shop/Options");
		EngineHost.Step();
		UtilsHistory.Instance.GoBack();
		Assert.Equal("Shop", Current());
	}

	[Fact]
	public void LoaderForOtherProductsDestroysItselfAndLoadsNothing()
	{
		GameObject loader = null;
		EngineHost.RegisterScene("Shop", () => Screen("Shop"));
		EngineHost.Build(() => {
			loader = Make("Load Shop");
			UtilsLoadScene load = loader.AddComponent<UtilsLoadScene>();
			load.ScenePath = "Scenes/Shop";
			// With a product list naming only Eddie, this test expects the loader to destroy
			// itself and the scene never to load.
			load.optionallySpecifyProducts = new[] { UtilsLoadScene.Products.Eddie };
		});
		EngineHost.Step(3);
		Assert.True(loader == null);
		Assert.False(UtilsScene.IsSceneLoaded("Shop"));
	}

	[Fact]
	public void LoaderDestroyedWhileLoadingLetsTheNextLoad()
	{
		GameObject first = null;
		EngineHost.RegisterScene("A", () => Make("A", null, typeof(UtilsScene)));
		EngineHost.RegisterScene("B", () => Make("B", null, typeof(UtilsScene)));
		EngineHost.Build(() => {
			first = Make("Load A");
			first.AddComponent<UtilsLoadScene>().ScenePath = "A";
			Make("Load B").AddComponent<UtilsLoadScene>().ScenePath = "B";
		});
		// The first loader is destroyed before any frame runs, and the second must still get its
		// turn within 30 steps.
		Object.Destroy(first);
		Assert.True(EngineHost.StepUntil(() => UtilsScene.IsSceneLoaded("B"), 30));
	}

	[Fact]
	public void CallWhenLoadedWaitsForEveryName()
	{
		int called = 0;
		EngineHost.RegisterScene("A", () => Make("A", null, typeof(UtilsScene)));
		EngineHost.RegisterScene("B", () => Make("B", null, typeof(UtilsScene)));
		// The names are matched without regard to case. The callback fires once, and only after
		// both scenes are loaded, not when the first one arrives.
		UtilsScene.CallWhenLoaded(new[] { "a", "B" }, data => called++, null);
		Application.LoadLevelAdditive("A");
		EngineHost.Step();
		Assert.Equal(0, called);
		Application.LoadLevelAdditive("B");
		EngineHost.Step();
		Assert.Equal(1, called);
	}
}
