/*
 * Tests of the front-end services built with GameTest's helpers: pop-ups that stack and restore
 * input layers, a question answered by a tap, coin awards and spends, and screens sliding in
 * through UtilsHistory. TransitionRecorder sits on each screen and appends its name plus
 * EnterComplete to a static log whenever that message reaches it. The test constructor clears the
 * log so each test sees only its own entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Records the slide's completion messages that reach its object.</summary>
public class TransitionRecorder : MonoBehaviour
{
	public static readonly List<string> log = new List<string>();
	void OnScreenTransitionEnterComplete() { log.Add(name + ".EnterComplete"); }
}

public class FrontEndServicesTests : GameTest
{
	public FrontEndServicesTests() { TransitionRecorder.log.Clear(); }

	static int Layer(string name) { return LayerMask.NameToLayer(name); }
	static UIUser User() { return UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>(); }

	[Fact]
	public void PopUpShowsOnItsLayerTakesTheInputStacksAndHidesBackWithItsCallback()
	{
		FEPopUp popUp = null;
		GameObject first = null, second = null, button = null;
		EngineHost.Build(() => {
			popUp = PopUpScenes();
			first = Make("First");
			button = Make("FirstButton", first.transform, typeof(BoxCollider));
			second = Make("Second");
		});
		// This is the UIUser mask before any pop-up, compared again once both pop-ups are hidden.
		int screenMask = User().LayerMask;
		List<object> hidden = new List<object>(), seen = new List<object>();
		popUp.Show(300f, first, (data, shown) => seen.Add(data + " " + shown), "first");
		EngineHost.StepSeconds(1f);
		// Showing moves the content's button onto maskPopUp, narrows the UIUser to the two pop-up
		// layers and moves the coins text onto unmaskedPopUp.
		Assert.Equal(Layer("maskPopUp"), button.layer);
		Assert.Equal((1 << Layer("maskPopUp")) | (1 << Layer("unmaskedPopUp")), (int)User().LayerMask);
		Assert.Equal(Layer("unmaskedPopUp"), FEInfoBar.Instance.coinsText.gameObject.layer);
		Assert.Equal(300f, popUp.Height);
		// A second Show stacks on the first: the new content takes maskPopUp, the first content's
		// button goes to hidden, and the height becomes 200.
		popUp.Show(200f, second, null, "second");
		EngineHost.StepSeconds(1f);
		Assert.True(second.layer == Layer("maskPopUp") && button.layer == Layer("hidden") && popUp.Height == 200f);
		// Hiding the top pop-up brings back the first one at its own height of 300.
		popUp.Hide(data => hidden.Add(data), "second");
		EngineHost.StepSeconds(1f);
		Assert.True(second.layer == Layer("hidden") && button.layer == Layer("maskPopUp") && popUp.Height == 300f);
		popUp.Hide(data => hidden.Add(data), "first");
		EngineHost.StepSeconds(1f);
		Assert.Equal(new object[] { "second", "first" }, hidden);
		// The first callback hears true when shown, false when covered by the second, true when
		// uncovered and false when hidden. The second pop-up passed null, so it adds nothing.
		Assert.Equal(new object[] { "first True", "first False", "first True", "first False" }, seen);
		// The last Hide restores the screen's mask and returns the coins text to layer 0.
		Assert.True(button.layer == Layer("hidden") && User().LayerMask == screenMask);
		Assert.Equal(0, FEInfoBar.Instance.coinsText.gameObject.layer);
		AssertNoExceptions();
	}

	[Fact]
	public void TappingTheSecondButtonOfAQuestionAnswersTwoWithTheUserData()
	{
		FEQuestion question = null;
		EngineHost.Build(() => question = Question());
		EngineHost.Step();
		List<string> answers = new List<string>();
		// With two answers the third button is inactive. The tap at 480, 320 is the screen centre,
		// where Question puts the second button, which gives answer 2 with the user data.
		question.Ask("Quit the series?", "No", "Yes", (answer, data) => answers.Add(answer + " " + data), "series");
		EngineHost.StepSeconds(1f);
		Assert.True(question.IsOpen() && question.questionText.Text == "Quit the series?");
		Assert.False(question.buttons[2].activeSelf);
		Tap(480f, 320f);
		Assert.Equal(new[] { "2 series" }, answers);
		Assert.False(question.IsOpen() || question.IsVisible());
		AssertNoExceptions();
	}

	[Fact]
	public void CoinsAreAwardedAndOnlyAnAffordableSpendIsTakenAndSaved()
	{
		FEQuestion question = null;
		EngineHost.Build(() => question = Question());
		EngineHost.Step();
		FEInfoBar.AwardCoins(100);
		Assert.Equal("100", FEInfoBar.Instance.coinsText.Text);
		// An unaffordable spend returns false, leaves the 100 coins, and opens the question with
		// the NotEnoughCoins text.
		Assert.False(FEInfoBar.Instance.CanWeAfford(150));
		Assert.False(FEInfoBar.Instance.SpendCoins(150));
		Assert.True(question.IsOpen());
		Assert.Equal(Language.Get("NotEnoughCoins"), question.questionText.Text);
		Assert.True(FEInfoBar.Instance.CanWeAfford(60) && FEInfoBar.Instance.SpendCoins(60));
		Assert.Equal("40", FEInfoBar.Instance.coinsText.Text);
		// The new total is written to PlayerPrefs.txt in the test's temporary data folder as a
		// tab-separated line.
		Assert.Contains("i\tCoins\t40", System.IO.File.ReadAllLines(System.IO.Path.Combine(dataPath, "PlayerPrefs.txt")));
		AssertNoExceptions();
	}

	[Fact]
	public void ScreenSlidesInFromTheSideOfTheLastMoveAndSaysWhenItIsIn()
	{
		GameObject menu = null, options = null;
		EngineHost.Build(() => {
			Make("UI", null, typeof(UIUpdate));
			foreach (string name in new[] { "Menu", "Options" })
			{
				GameObject screen = Make(name, null, typeof(FEScreenTransition), typeof(TransitionRecorder));
				screen.AddComponent<UtilsScene>().startDisabled = true;
				screen.transform.position = new Vector3(10f, 0f, 0f);
				if (name == "Menu") menu = screen; else options = screen;
			}
		});
		EngineHost.Step();
		UtilsHistory.Instance.GoTo("Menu");
		EngineHost.StepSeconds(1f);
		UtilsHistory.Instance.GoTo("Options");
		EngineHost.Step();
		// One frame after going forward, Options starts far off to the right, then slides to its
		// own x of 10 within a second.
		Assert.True(options.transform.position.x > 2000f);
		EngineHost.StepSeconds(1f);
		Assert.Equal(10f, options.transform.position.x, 3);
		UtilsHistory.Instance.GoBack();
		EngineHost.Step();
		// Going back brings Menu in from the left instead.
		Assert.True(menu.transform.position.x < -2000f);
		EngineHost.StepSeconds(1f);
		Assert.Equal(10f, menu.transform.position.x, 3);
		// EnterComplete reaches a screen once per arrival, in the order of the moves.
		Assert.Equal(new[] { "Menu.EnterComplete", "Options.EnterComplete", "Menu.EnterComplete" }, TransitionRecorder.log);
		AssertNoExceptions();
	}
}
