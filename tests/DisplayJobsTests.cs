/*
 * Each test sets up a small scene through EngineHost, drives it by sending messages or stepping
 * frames, and then checks text, pixels, files, colours or the log. The generic Build helper gives
 * a one-line way to make a GameObject named after a component type, attach that component, and
 * configure it inside the same build callback. Some tests call static entry points directly and
 * only use the host to reset state or read logs.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DisplayJobsTests : GameTest
{
	/// <summary>
	/// Runs setUp inside the EngineHost.Build callback, right after AddComponent, so fields are set
	/// there. The component is returned only after EngineHost.Build returns; any other types given
	/// are passed to Make along with the name.
	/// </summary>
	static T Build<T>(System.Action<T> setUp, params System.Type[] others) where T : Component
	{
		T made = null;
		EngineHost.Build(() => {
			GameObject go = Make(typeof(T).Name, null, others);
			made = (T)go.AddComponent(typeof(T));
			setUp(made);
		});
		return made;
	}

	[Fact]
	public void LocalisedLabelShowsItsTableText()
	{
		// CCText is passed as an extra type so that the label's GameObject carries the CCText
		// whose Text the test reads.
		CCText quit = Build<UtilsLocalizedText>(l => l.LocalizationID = "QuitAreYouSure", typeof(CCText)).GetComponent<CCText>();
		CCText missing = Build<UtilsLocalizedText>(l => l.LocalizationID = "NoSuchText", typeof(CCText)).GetComponent<CCText>();
		Assert.Equal("Do you want to quit the game?", quit.Text);
		// An unknown key is expected to be shown as the key itself, and a warning naming the key
		// is expected in the log.
		Assert.Equal("NoSuchText", missing.Text);
		Assert.Contains("Warning: Language: no text for key NoSuchText", EngineHost.Logs);
	}

	[Fact]
	public void ScreenshotBytesReachTheCallbackAndTheFile()
	{
		GameObject overlay = null;
		TakeScreenShot shot = Build<TakeScreenShot>(s => {
			s.camera = Add<Camera>("ShotCamera");
			s.camera.gameObject.SetActive(false);
			s.renderTexture = new RenderTexture(4, 2, 0) { color = Color.red };
			s.makeActive = new[] { overlay = Make("Overlay") };
			overlay.SetActive(false);
			s.messageText = Add<CCText>("Message");
			s.width = 4;
			s.height = 2;
		});
		byte[] bytes = null;
		shot.Process("My best jump", "shot.png", b => bytes = b);
		// The callback writes to bytes, so the test steps until it is non-null and fails if that
		// does not happen within the limit passed to StepUntil.
		Assert.True(EngineHost.StepUntil(() => bytes != null, 5));
		Texture2D image = new Texture2D(1, 1);
		Assert.True(image.LoadImage(bytes));
		Assert.Equal(new[] { 4, 2 }, new[] { image.width, image.height });
		// In a 4×2 image, (3, 1) is the last column of the last row, so the fill colour must reach
		// the far corner.
		Assert.Equal(Color.red, image.GetPixel(3, 1));
		Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(dataPath, "shot.png")));
		Assert.Equal("My best jump", shot.messageText.Text);
		// Both the camera and the overlay were inactive in setup, and the test expects them to be
		// inactive again once processing ends.
		Assert.False(overlay.activeSelf || shot.camera.gameObject.activeSelf);
	}

	[Fact]
	public void OsDependantBitmapPicksTheRangesBitmap()
	{
		TDBitmap ios6 = ScriptableObject.CreateInstance<TDBitmap>(), ios7 = ScriptableObject.CreateInstance<TDBitmap>();
		// Version 7.1.2 lies between 7 and 8 but not between 6 and 7, so the second range, which
		// also tests the platform, should win.
		EngineHost.OperatingSystem = "iPhone OS 7.1.2";
		EngineHost.Platform = RuntimePlatform.IPhonePlayer;
		TDQStretch quad = Build<FEOsDependantBitmap>(b => {
			b.quad = b.GetComponent<TDQStretch>();
			b.ranges = new[] {
				new FEOsDependantBitmap.Range { bitmap = ios6, minInc = 6f, maxNonInc = 7f },
				new FEOsDependantBitmap.Range { bitmap = ios7, minInc = 7f, maxNonInc = 8f, testPlatform = true } };
		}, typeof(TDQStretch)).quad;
		EngineHost.Step();
		Assert.Same(ios7, quad.Bitmap);
	}

	[Fact]
	public void ColourEffectsChangeColourOverFrames()
	{
		TDQStretch bounce = Build<ColorBounce>(c => { }, typeof(TDQStretch)).GetComponent<TDQStretch>();
		TDQStretch random = Build<RandomColour>(c => c.coloursArray = new[] { Color.blue, Color.green }, typeof(TDQStretch)).GetComponent<TDQStretch>();
		ScoreGUIFlash flash = Build<ScoreGUIFlash>(f => f.GetComponent<TDQStretch>().Color = Color.green, typeof(TDQStretch));
		EngineHost.Step();
		Assert.True(random.Color == Color.blue || random.Color == Color.green);
		flash.newColor = Color.red;
		EngineHost.Step();
		Assert.True(flash.GetComponent<TDQStretch>().Color.r > 0.9f);
		// The assertion messages give the times the test expects after each batch of steps.
		EngineHost.Step(44);
		Assert.True(bounce.Color.g < 0.01f, "red at 1.5 s");
		Assert.True(flash.GetComponent<TDQStretch>().Color.r < 0.1f, "back to green");
		EngineHost.Step(48);
		Assert.True(bounce.Color.g > 0.95f, "white again at 3.1 s");
		AssertNoExceptions();
	}

	[Fact]
	public void PlayMakerListLogsEveryStateMachine()
	{
		EngineHost.Build(() => {
			Add<PlayMakerFSM>("Menu", Make("Root").transform).FsmName = "Buttons";
			Make("DebugButton", null, typeof(DebugListPlayMakers));
		});
		// The DebugButton receives OnRelease with a null argument, and the log line should hold
		// the state machine's full hierarchy path plus its FsmName.
		GameObject.Find("DebugButton").SendMessage("OnRelease", null);
		Assert.Contains("FSM: /Root/Menu/Buttons enabled=True", EngineHost.Logs);
	}

	[Fact]
	public void OnScreenLogShowsItsLines()
	{
		// OnScreenDebug is looked up by name in CCText's assembly, and its static methods are
		// called through reflection.
		System.Type type = typeof(CCText).Assembly.GetType("OnScreenDebug");
		GameObject panel = Make("DebugPanel", null, typeof(CCText), type);
		type.GetMethod("Log").Invoke(null, new object[] { "Level loaded" });
		type.GetMethod("Log").Invoke(null, new object[] { "Jump 12 m" });
		// Each logged line is expected to end with a space and then a newline, and LogClear should
		// leave the text empty.
		Assert.Equal("Level loaded \nJump 12 m \n", panel.GetComponent<CCText>().Text);
		type.GetMethod("LogClear").Invoke(null, null);
		Assert.Equal("", panel.GetComponent<CCText>().Text);
	}

	[Fact]
	public void PreferencesOutliveARestart()
	{
		TDPlayerPrefs.SetInt("BikeCurrent", 3);
		TDPlayerPrefs.SetFloat("PlayerXP", 250.5f);
		// The values must survive EngineHost.Reset. After DeleteAll and another reset, GetInt
		// falls back to the default it is given.
		EngineHost.Reset();
		Assert.Equal(3, TDPlayerPrefs.GetInt("BikeCurrent"));
		Assert.Equal(250.5f, TDPlayerPrefs.GetFloat("PlayerXP", 0f));
		Assert.Equal("none", TDPlayerPrefs.GetString("LastLevelUnlocked", "none"));
		TDPlayerPrefs.DeleteAll();
		EngineHost.Reset();
		Assert.Equal(-1, TDPlayerPrefs.GetInt("BikeCurrent", -1));
	}

	[Fact]
	public void AvatarAtlasPlacesPicturesInCellsAndFreesThem()
	{
		Texture2D red = new Texture2D(100, 100);
		red.SetPixels(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(Color.red, 100 * 100)));
		TDBitmap first = AvatarAtlasManager.AddTexture(red), second = AvatarAtlasManager.AddTexture(red);
		Texture2D atlas = (Texture2D)second.Atlas.texture;
		Assert.Equal(new[] { "0,0", "0,1" }, new[] { first.name, second.name });
		Assert.Equal(50f / 512f, second.UV.y, 4);
		Assert.Equal(Color.red, atlas.GetPixel(25, 75));
		AvatarAtlasManager.Remove(first);
		Assert.Null(first.Atlas);
		Assert.Equal(Color.clear, atlas.GetPixel(25, 25));
		// Once the first picture is removed, its cell is freed, so the next added texture is
		// expected to take the name "0,0" again.
		Assert.Equal("0,0", AvatarAtlasManager.AddTexture(red).name);
		Assert.DoesNotContain("Error: Missing MTDDefault", EngineHost.Logs);
	}
}
