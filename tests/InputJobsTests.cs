/*
 * Tests of touch and mouse input through the GUI camera and UIUser from GameTest.Gui: taps on
 * history buttons, input blocked by the layer mask or by UIUpdate being off, dragging the throttle
 * grip, and swiping a paged list. Screens are built hidden, with a collider button at the world
 * origin, which the camera puts at screen pixel 480, 320. Pixels map to world units at 64 each.
 * PageRecorder logs name:page for each OnSetUpPage message, and the constructor clears that log
 * before each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Records the pages that its object is set up to show.</summary>
public class PageRecorder : MonoBehaviour
{
	public static readonly List<string> log = new List<string>();
	void OnSetUpPage(TFPages.SetupPage setup) { log.Add(name + ":" + setup.page); }
}

public class InputJobsTests : GameTest
{
	public InputJobsTests() { PageRecorder.log.Clear(); }

	/// <summary>A screen hidden until entered; its content holds a 1x1 button at the centre.</summary>
	static void ScreenWithButton(string name, System.Type button)
	{
		GameObject root = Make(name);
		root.AddComponent<UtilsScene>().startDisabled = true;
		// The button's BoxCollider keeps the default 1x1x1 size at the origin, which is the screen
		// centre.
		Make(name + "Button", Make(name + "Content", root.transform).transform, typeof(BoxCollider), button);
	}

	void BuildMenuAndOptions()
	{
		EngineHost.Build(() => {
			Gui();
			Make("UI", null, typeof(UIUpdate));
			ScreenWithButton("Menu", typeof(UtilsHistoryGoToButton));
			ScreenWithButton("Options", typeof(UtilsHistoryBackButton));
			// The Menu button goes to Options, and the Options button goes back.
			GameObject.Find("MenuButton").GetComponent<UtilsHistoryGoToButton>().gotoScene = "Options";
		});
		EngineHost.Step();
		// Menu is entered after one frame has run, so each test starts on Menu.
		UtilsHistory.Instance.GoTo("Menu");
	}

	[Fact]
	public void TapOnGoToAndBackButtonsChangesTheScreen()
	{
		BuildMenuAndOptions();
		Tap(480f, 320f);
		Assert.Equal("Options", Current());
		// Menu's content is no longer found as active after leaving the screen.
		Assert.False(GameObject.Find("MenuContent"));
		Tap(480f, 320f);
		Assert.Equal("Menu", Current());
		AssertNoExceptions();
	}

	[Fact]
	public void TapOnAnotherLayerOrWithInputOffReachesNothing()
	{
		BuildMenuAndOptions();
		UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		int defaultMask = user.LayerMask;
		// As FEPopUp does while a pop-up is up: only the pop-up layers take input.
		user.LayerMask = (1 << LayerMask.NameToLayer("maskPopUp")) | (1 << LayerMask.NameToLayer("unmaskedPopUp"));
		Tap(480f, 320f);
		Assert.Equal("Menu", Current());
		user.LayerMask = defaultMask;
		// With UIUpdate off, taps do nothing even with the full mask restored, and Enable brings
		// them back.
		UIUpdate.Instance.Disable();
		Tap(480f, 320f);
		Assert.Equal("Menu", Current());
		UIUpdate.Instance.Enable();
		Tap(480f, 320f);
		Assert.Equal("Options", Current());
	}

	[Fact]
	public void DraggingTheThrottleTurnsTheGripAndItSpringsBack()
	{
		TFThrottle throttle = null;
		EngineHost.Build(() => {
			Gui();
			throttle = Add<TFThrottle>("Throttle");
			throttle.grip = Make("Grip", throttle.transform).transform;
			GameObject start = Make("ThrottleStart", null, typeof(TFThrottleStart));
			start.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
			start.GetComponent<TFThrottleStart>().throttle = throttle;
		});
		EngineHost.Step();
		// One finger on the grip at world y 0.5, pulled down 2.5 units, off the bottom of its collider;
		// then down 3.5 units, past 90 degrees; then pushed up 1.5 units, where the grip stays at rest.
		foreach (float y in new[] { 192f, 128f, 448f })
		{
			// This converts the finger's drop from y 352 into world units at 64 pixels each,
			// floored at zero. 192 gives 2.5 units, 128 gives 3.5, and 448 (above the start) gives
			// 0.
			float units = Mathf.Max(0f, (352f - y) / 64f);
			EngineHost.SetTouches(new Touch { position = new Vector2(480f, 352f), phase = TouchPhase.Began });
			EngineHost.Step();
			EngineHost.SetTouches(new Touch { position = new Vector2(480f, y), phase = TouchPhase.Moved });
			EngineHost.Step(2);
			// Each unit turns the grip 30 degrees about x, and the throttle is units over 4.4. So
			// 2.5 units gives 75 degrees and about 0.568, while 3.5 gives 105 degrees and about
			// 0.795.
			Assert.True(Quaternion.Angle(throttle.grip.localRotation, Quaternion.Euler(30f * units, 0f, 0f)) < 0.1f);
			Assert.Equal(units / 4.4f, throttle.GetThrottle(), 3);
			EngineHost.SetTouches(new Touch { position = new Vector2(480f, y), phase = TouchPhase.Ended });
			EngineHost.Step();
			EngineHost.SetTouches();
			// With no touches, thirty frames let the grip spring back to rest.
			EngineHost.Step(30);
			Assert.False(throttle.IsDragging());
			Assert.True(Quaternion.Angle(throttle.grip.localRotation, Quaternion.identity) < 0.1f);
		}
		AssertNoExceptions();
	}

	[Fact]
	public void PagedListSetsUpItsPagesAndScrollsToTheNearestPageNotSkipped()
	{
		TFPages pages = null;
		List<float> scrolled = new List<float>();
		EngineHost.Build(() => {
			Gui();
			pages = Make("Pages", null, typeof(TFPages), typeof(BoxCollider)).GetComponent<TFPages>();
			pages.GetComponent<BoxCollider>().size = new Vector3(14f, 2f, 1f);
			pages.numPages = 10;
			for (int i = 0; i < 3; ++i)
				Make("Page" + i, pages.transform, typeof(PageRecorder)).transform.localPosition = new Vector3(4f * i, 0f, 0f);
		});
		// Page 1 is marked to skip, and every scroll target is recorded.
		pages.shouldSkipPage = (p, page) => p.shouldSkip = page == 1;
		pages.setScrollPosEvent += (p, page) => scrolled.Add(page);
		EngineHost.Step();
		// At first only pages 0 and 1 are set up, and Page2 is inactive.
		Assert.Equal(new[] { "Page0:0", "Page1:1" }, PageRecorder.log);
		Assert.False(GameObject.Find("Page2"));
		// A swipe one page (4 units, 256 pixels) to the left, then let go on page 1, which is skipped.
		Pointer(480f, 320f, true);
		Pointer(460f, 320f, true);
		// From 460 to 204 is 256 pixels, exactly one page of 4 units, so curPage reads 1 while
		// still held.
		Pointer(204f, 320f, true);
		Assert.Equal(1f, pages.curPage, 3);
		Pointer(204f, 320f, false);
		// Letting go on skipped page 1 settles on page 2, which is also the last scroll event.
		EngineHost.StepSeconds(1f);
		Assert.Equal(2f, pages.curPage);
		Assert.Equal(2f, scrolled[scrolled.Count - 1]);
		// Page2 is set up for page 2 and Page0 is reused for page 3, so the three objects are
		// recycled as the list moves.
		Assert.Equal(new[] { "Page0:0", "Page1:1", "Page2:2", "Page0:3" }, PageRecorder.log);
		// The current page sits at the origin, and the next page sits 4 units to the right.
		Assert.Equal(Vector3.zero, GameObject.Find("Page2").transform.localPosition);
		Assert.Equal(new Vector3(4f, 0f, 0f), GameObject.Find("Page0").transform.localPosition);
		AssertNoExceptions();
	}
}
