/*
 * Runs the game's start under EngineHost: registers a builder for the first scene and for each
 * scene it loads, loads scene 0, steps frames until the first screen is entered and reports this
 * as the exit code.
 */
using System;
using UnityEngine;

/// <summary>
/// The host's part: builds scene 0 and the scenes it loads (the fewest objects their scripts need),
/// steps frames until the first screen has been entered, and prints what happened.
/// </summary>
public static class Program
{
	static readonly string[] loadedScenes = { "LevelDefinitions", "Menu" };

	public static int Main()
	{
		EngineHost.Reset();
		EngineHost.RegisterScene("FirstScene", BuildFirstScene);
		foreach (string scene in loadedScenes) {
			// Each loaded scene is a single root named after it with a UtilsScene set to start
			// disabled; the foreach variable is fresh on each pass, so each builder keeps its own
			// name.
			EngineHost.RegisterScene(scene, () => new GameObject(scene).AddComponent<UtilsScene>().startDisabled = true);
		}
		Application.LoadLevel(0);
		// Gives up after 600 frames: entry needs the splash closed and no history operation still
		// queued.
		bool entered = EngineHost.StepUntil(() => FirstScene.IsSplashClosed() && !UtilsHistory.HistoryHasQueuedOperations(), 600);
		GameObject screen = UtilsHistory.Instance.CurrentHistory();
		Console.WriteLine(entered ? "Entered the first screen '" + screen.name + "' after " + Time.frameCount + " frames." : "The first screen was not entered.");
		return entered ? 0 : 1;
	}

	static void BuildFirstScene()
	{
		GameObject root = new GameObject("FirstScene", typeof(FirstScene), typeof(UIUpdate));
		foreach (string scene in loadedScenes) {
			GameObject loader = new GameObject("Load " + scene);
			loader.transform.parent = root.transform;
			loader.AddComponent<UtilsLoadScene>().ScenePath = "Scenes/" + scene;
		}
		GameObject guiCamera = new GameObject("GUI_Camera", typeof(Camera));
		EngineHost.SetField(guiCamera.AddComponent<UtilsPrefabSingleton>(), "singletonName", "GUI_Camera");
		GameObject user = new GameObject("UIUser", typeof(UIUser));
		EngineHost.SetField(user.AddComponent<UtilsPrefabSingleton>(), "singletonName", "UIUser");
		// Only objects this camera sees can be pressed.
		user.GetComponent<UIUser>().Cameras.Add(guiCamera.GetComponent<Camera>());
	}
}
