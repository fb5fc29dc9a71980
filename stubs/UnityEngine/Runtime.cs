// Stand-in for UnityEngine (headless): Time, Debug, Application, Input, Screen, PlayerPrefs,
// Resources, SystemInfo, LayerMask and the yield instructions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal int waitFrame;
		internal float waitTime = -1f;
		internal bool endOfFrame;
		internal bool finished;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		bool done;
		public bool isDone { get { return done; } }
		internal void Complete() { done = true; }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// This advances only by the simulated step in Advance, like the other clocks; in Unity it
		/// reads the real wall clock, so it can differ from the sum of the frame times.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Debug
	{
		static void Write(string line)
		{
			EngineHost.Logs.Add(line);
			Console.WriteLine(line);
		}
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// The level is folded into the text as a prefix, unlike Unity, which keeps the message and
		/// the log type apart.
		/// </summary>
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception)
		{
			EngineHost.Exceptions.Add(exception);
			Write("Exception: " + exception.GetType().Name + ": " + exception.Message + " " + (exception.StackTrace ?? "").Replace(Environment.NewLine, " |"));
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = string.Empty;
		/// <summary>
		/// This is the running program's base directory; Unity returns a platform-dependent data
		/// folder.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory; } }

		/// A setting (environment variable GAME_PERSISTENT_DATA_PATH) points it at a folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TrialsGame");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			// Quit only sets this flag and writes a log line, so the code here keeps running; in
			// Unity, Quit closes a built player.
			EngineHost.QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static bool CanStreamedLevelBeLoaded(string levelName) { return World.SceneIndex(levelName) >= 0; }
		public static void LoadLevel(string name) { World.QueueLoad(name, World.SceneIndex(name), false, false); }
		public static void LoadLevel(int index) { World.QueueLoad(index.ToString(), index, false, false); }
		public static void LoadLevelAdditive(string name) { World.QueueLoad(name, World.SceneIndex(name), true, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return World.QueueLoad(name, World.SceneIndex(name), true, true); }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static readonly List<KeyCode> taps = new List<KeyCode>();
		internal static Touch[] touchList = new Touch[0];
		internal static Vector3 mouse;

		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		internal static void BeginFrame()
		{
			down.Clear();
			foreach (KeyCode k in held) if (!heldLastFrame.Contains(k)) down.Add(k);
			foreach (KeyCode k in taps) down.Add(k);
			taps.Clear();
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(held);
		}
		internal static void Reset()
		{
			held.Clear(); heldLastFrame.Clear(); down.Clear(); taps.Clear();
			touchList = new Touch[0];
			mouse = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 960 by 640 unless the host sets it; Unity reads it from the actual
		/// display.
		/// </summary>
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Both values come from fields on EngineHost, which default to an Android device after
		/// Reset; Unity reports the real machine.
		/// </summary>
		public static string operatingSystem { get { return EngineHost.OperatingSystem; } }
		public static int processorCount { get { return EngineHost.ProcessorCount; } }
	}

	public struct LayerMask
	{
		int mask;
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }
		public static int NameToLayer(string layerName) { return ProjectSettings.NameToLayer(layerName); }
	}

	/// Tags and layers: Unity's built-in ones plus the project's, read from ProjectSettings/TagManager.txt
	/// beside the program (lines "tag NAME" and "layer NUMBER NAME").
	internal static class ProjectSettings
	{
		static Dictionary<string, int> layers;
		static HashSet<string> tags;

		static void Load()
		{
			if (layers != null) return;
			layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
			tags = new HashSet<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
			string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.txt");
			if (!File.Exists(file)) return;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.StartsWith("tag ")) tags.Add(line.Substring(4).Trim());
				else if (line.StartsWith("layer "))
				{
					string rest = line.Substring(6).Trim();
					int space = rest.IndexOf(' ');
					layers[rest.Substring(space + 1).Trim()] = int.Parse(rest.Substring(0, space), CultureInfo.InvariantCulture);
				}
			}
		}
		internal static int NameToLayer(string name) { Load(); int l; return layers.TryGetValue(name, out l) ? l : -1; }
		internal static bool IsTag(string tag) { Load(); return tags.Contains(tag); }
	}

	/// Kept in memory and written through to PlayerPrefs.txt under Application.persistentDataPath.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				string file = FilePath;
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Uri.UnescapeDataString(parts[1]), text = Uri.UnescapeDataString(parts[2]);
						if (parts[0] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
						else if (parts[0] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
						else values[key] = text;
					}
				}
				return values;
			}
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string text = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(text));
			}
			File.WriteAllLines(FilePath, lines);
		}

		/// <summary>
		/// Every set rewrites the whole file immediately; Unity keeps changes in memory until Save
		/// is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		internal static void Unload() { values = null; }
	}

	/// Assets under the program's Resources folder: NAME.shader is a Shader, NAME.png a Texture2D.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found;
			if (loaded.TryGetValue(path, out found) && found && systemTypeInstance.IsInstanceOfType(found)) return found;
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			Object asset = null;
			string baseName = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
			if (File.Exists(baseName + ".shader") && systemTypeInstance.IsAssignableFrom(typeof(Shader)))
				asset = new Shader(Path.GetFileName(path));
			else if (File.Exists(baseName + ".png") && systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(baseName + ".png"));
				asset = tex;
			}
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			loaded[path] = asset;
			return asset;
		}
		public static Object[] FindObjectsOfTypeAll(Type type) { return World.FindObjects(type, true); }
		internal static void Reset() { loaded.Clear(); }
	}

	/// The host's part (not Unity API): steps frames, registers scene builders, sets input and
	/// resets the world between tests.
	public static class EngineHost
	{
		public static float FrameTime = 1f / 30f;
		public static readonly List<string> Logs = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string OperatingSystem = "Android OS 4.4.2 / API-19";
		public static int ProcessorCount = 2;
		public static bool QuitRequested;
		/// Answers a WWW request: the bytes for the URL, or null for a failed download.
		public static Func<string, byte[]> WebResponder;
		/// Raised by Reset, so that other stand-ins drop their state.
		public static event Action OnReset;

		public static void Reset()
		{
			World.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
			Resources.Reset();
			WWW.pending.Clear();
			Random.seed = 0;
			Screen.width = 960; Screen.height = 640;
			Application.loadedLevel = -1;
			Application.loadedLevelName = string.Empty;
			RenderTexture.active = null;
			Logs.Clear();
			Exceptions.Clear();
			Platform = RuntimePlatform.Android;
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			OperatingSystem = "Android OS 4.4.2 / API-19";
			ProcessorCount = 2;
			QuitRequested = false;
			WebResponder = null;
			if (OnReset != null) OnReset();
		}

		/// Registers a scene under a name; scenes are numbered in registration order.
		public static void RegisterScene(string name, Action builder) { World.scenes.Add(new KeyValuePair<string, Action>(name, builder)); }

		/// Sets a serialized field (private ones too) the way a scene's data does.
		public static void SetField(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// Runs code that creates objects the way a scene load does: Awake and OnEnable come after it.
		public static void Build(Action builder) { World.Build(builder); }

		public static void Step() { World.Frame(FrameTime); }
		public static void Step(int frames) { for (int i = 0; i < frames; i++) World.Frame(FrameTime); }
		public static void StepSeconds(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - FrameTime * 0.5f;
			while (Time.realtimeSinceStartup < end) World.Frame(FrameTime);
		}
		public static bool StepUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !condition(); i++) World.Frame(FrameTime);
			return condition();
		}

		/// The mouse (or one finger) at a screen position, held down or not.
		public static void SetPointer(Vector2 position, bool down)
		{
			Input.mouse = new Vector3(position.x, position.y, 0f);
			if (down) Input.held.Add(KeyCode.Mouse0); else Input.held.Remove(KeyCode.Mouse0);
		}
		public static void SetTouches(params Touch[] touches) { Input.touchList = touches; }
		/// A key pressed and released within the next frame.
		public static void PressKey(KeyCode key) { Input.taps.Add(key); }
	}
}
