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

	protected static void AssertNoExceptions()
	{
		Assert.True(EngineHost.Exceptions.Count == 0, EngineHost.Exceptions.Count == 0 ? "" : EngineHost.Exceptions[0].ToString());
	}
}
