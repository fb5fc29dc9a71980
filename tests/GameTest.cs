using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world whose saved preferences live in a fresh temporary folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "trials-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		EngineHost.Reset();
		ResetStatics();
	}

	static Dictionary<FieldInfo, object> initialStatics;

	/// <summary>
	/// The game's static state back to its start values, as in a new run of the program.
	/// </summary>
	static void ResetStatics()
	{
		if (initialStatics == null)
		{
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(FirstScene).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) initialStatics[f] = Copy(f.GetValue(null));
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> p in initialStatics)
		{
			if (!p.Key.IsInitOnly) p.Key.SetValue(null, Copy(p.Value));
			else if (p.Value is IList || p.Value is IDictionary) Refill(p.Key.GetValue(null), p.Value);
		}
	}

	static object Copy(object value)
	{
		if (value is Array) return ((Array)value).Clone();
		if (!(value is IList || value is IDictionary)) return value;
		object copy = Activator.CreateInstance(value.GetType());
		Refill(copy, value);
		return copy;
	}

	static void Refill(object target, object source)
	{
		if (target is IDictionary)
		{
			((IDictionary)target).Clear();
			foreach (DictionaryEntry e in (IDictionary)source) ((IDictionary)target).Add(e.Key, e.Value);
		}
		else
		{
			((IList)target).Clear();
			foreach (object o in (IList)source) ((IList)target).Add(o);
		}
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	/// <summary>
	/// The GUI as a scene holds it: an orthographic GUI camera at z -10 (64 pixels a world unit, the
	/// screen's centre at the origin) and the UIUser casting through it.
	/// </summary>
	protected static UIUser Gui()
	{
		GameObject cam = Make("GUI_Camera", null, typeof(Camera), typeof(UtilsPrefabSingleton));
		cam.transform.position = new Vector3(0f, 0f, -10f);
		EngineHost.SetField(cam.GetComponent<UtilsPrefabSingleton>(), "singletonName", "GUI_Camera");
		GameObject user = Make("UIUser", null, typeof(UIUser), typeof(UtilsPrefabSingleton));
		EngineHost.SetField(user.GetComponent<UtilsPrefabSingleton>(), "singletonName", "UIUser");
		user.GetComponent<UIUser>().Cameras.Add(cam.GetComponent<Camera>());
		user.GetComponent<UIUser>().layerMask = ~(1 << LayerMask.NameToLayer("hidden"));
		return user.GetComponent<UIUser>();
	}

	/// <summary>A new object under parent (or a root) with the given components.</summary>
	protected static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>A new object under parent (or a root) with a T, which it returns.</summary>
	protected static T Add<T>(string name, Transform parent = null) where T : Component { return Make(name, parent, typeof(T)).GetComponent<T>(); }
	protected static CCText Text(string name, Transform parent) { return Add<CCText>(name, parent); }

	/// <summary>
	/// What the pop-ups need, as the always-loaded scenes hold it: the GUI (see Gui), the sound
	/// manager, the info bar with its coins, coins2 and petrol texts, and the pop-up scene, hidden
	/// until shown, with its borders and background camera.
	/// </summary>
	protected static FEPopUp PopUpScenes()
	{
		Gui();
		Make("Sound", null, typeof(TFSoundMgr));
		FEInfoBar bar = Add<FEInfoBar>("InfoBar");
		bar.visibility = Make("Bar", bar.transform);
		bar.coinsText = Text("Coins", bar.visibility.transform);
		bar.coins2Text = Text("Coins2", bar.visibility.transform);
		bar.petrolText = Text("Petrol", bar.visibility.transform);
		FEPopUp popUp = Add<FEPopUp>("PopUp");
		popUp.gameObject.AddComponent<UtilsScene>().startDisabled = true;
		popUp.topBoarder = Add<TDQuad>("Top", popUp.transform);
		popUp.bottomBoarder = Add<TDQuad>("Bottom", popUp.transform);
		popUp.topBoarder2 = Add<TDQuad>("Top2", popUp.transform);
		popUp.bottomBoarder2 = Add<TDQuad>("Bottom2", popUp.transform);
		popUp.topAlpha = Add<TDQuad>("TopAlpha", popUp.transform);
		popUp.bottomAlpha = Add<TDQuad>("BottomAlpha", popUp.transform);
		popUp.popUpBackgroundCamera = Add<Camera>("Background", popUp.transform);
		return popUp;
	}

	/// <summary>
	/// The question on its pop-up (with PopUpScenes): its text and three answer buttons 3 units
	/// apart, the first at x firstAnswerX, so by default the second is at the centre.
	/// </summary>
	protected static FEQuestion Question(float firstAnswerX = -3f)
	{
		PopUpScenes();
		FEQuestion question = Add<FEQuestion>("Question");
		question.visibility = Make("QuestionContents", question.transform);
		question.questionText = Text("QuestionText", question.visibility.transform);
		question.buttons = new GameObject[3];
		question.buttonTexts = new CCText[3];
		question.characters = new GameObject[0];
		for (int i = 0; i < 3; ++i)
		{
			question.buttons[i] = Make("Answer" + i, question.visibility.transform, typeof(BoxCollider), typeof(FEQuestion.Button));
			question.buttons[i].transform.localPosition = new Vector3(firstAnswerX + 3f * i, 0f, 0f);
			question.buttonTexts[i] = Text("Label", question.buttons[i].transform);
		}
		return question;
	}

	/// <summary>A player's avatar with its name and score texts.</summary>
	protected static FEAvatar Avatar(string name, Transform parent)
	{
		FEAvatar avatar = Add<FEAvatar>(name, parent);
		avatar.nameText = Text("Name", avatar.transform);
		avatar.scoreText = Text("Score", avatar.transform);
		return avatar;
	}

	/// <summary>The pointer (the mouse or one finger) at a screen position, down or up, for a frame.</summary>
	protected static void Pointer(float x, float y, bool down) { EngineHost.SetPointer(new Vector2(x, y), down); EngineHost.Step(); }

	/// <summary>A tap at a screen position: pressed for a frame, released, and a second for what it starts.</summary>
	protected static void Tap(float x, float y)
	{
		Pointer(x, y, true);
		EngineHost.SetPointer(new Vector2(x, y), false);
		EngineHost.StepSeconds(1f);
	}

	/// <summary>The name of the screen the history is on.</summary>
	protected static string Current() { return UtilsHistory.Instance.CurrentHistory().name; }

	protected static void AssertNoExceptions()
	{
		Assert.True(EngineHost.Exceptions.Count == 0, EngineHost.Exceptions.Count == 0 ? "" : EngineHost.Exceptions[0].ToString());
	}
}
