// Stand-in for UnityEngine (headless): the engine's internals — object registry, life cycle,
// messages, coroutines, destruction, cloning, frames and scene loading. Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Object> assets = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static int loadingDepth;
		internal static bool inFrame;

		internal class PendingLoad { public int index; public bool additive; public AsyncOperation op; public int frame; }

		internal static void Clear()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); }
				}
			}
			gameObjects.Clear();
			foreach (Object a in assets) a.destroyed = true;
			assets.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			pendingLoads.Clear();
			scenes.Clear();
			loadingDepth = 0;
			inFrame = false;
		}

		// ---------- life cycle ----------

		internal static void Build(Action builder)
		{
			loadingDepth++;
			try { builder(); }
			finally { loadingDepth--; }
			if (loadingDepth == 0) RefreshAll();
		}

		internal static void RefreshAll()
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null) Refresh(go);
		}

		internal static void ComponentAdded(Component c) { Refresh(c.gameObject, c); }

		internal static void Refresh(GameObject go) { Refresh(go, null); }

		static void Refresh(GameObject go, Component only)
		{
			if (loadingDepth > 0 || go == null || go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (only != null && c != only) continue;
				if (c.destroyed) continue;
				if (active && go.activeInHierarchy)
				{
					if (!c.awoken)
					{
						c.awoken = true;
						Invoke(c, "Awake", null);
						if (c.destroyed || go.destroyed || !go.activeInHierarchy) continue;
					}
					Behaviour b = c as Behaviour;
					bool live = b == null || b.enabled;
					if (live && !c.enabledCalled)
					{
						c.enabledCalled = true;
						Invoke(c, "OnEnable", null);
					}
					else if (!live) Disable(c);
				}
				else
				{
					Disable(c);
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
				}
			}
			if (only != null) return;
			foreach (Transform child in go.transform.ChildrenSnapshot()) Refresh(child.gameObject, null);
		}

		static void Disable(Component c)
		{
			if (!c.enabledCalled) return;
			c.enabledCalled = false;
			Invoke(c, "OnDisable", null);
		}

		// ---------- messages ----------

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			if (methodCache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.GetParameters().Length > 1 || m.IsGenericMethodDefinition) continue;
					if (list.Exists(x => SameSignature(x, m))) continue;
					list.Add(m);
				}
			}
			found = list.ToArray();
			methodCache[(type, name)] = found;
			return found;
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			if (value != null) return one ?? zero;
			return zero ?? one;
		}

		internal static object Call(object target, MethodInfo m, object value)
		{
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// Calls a message on a script; a coroutine-returning message starts a coroutine.
		/// False if the target has no method of that name.
		internal static bool Invoke(Object target, string name, object value)
		{
			if (!(target is MonoBehaviour) && !(target is ScriptableObject)) return false;
			MethodInfo m = Pick(FindMethods(target.GetType(), name), value);
			if (m == null) return false;
			IEnumerator routine = Call(target, m, value) as IEnumerator;
			if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, name);
			return true;
		}

		internal static object InvokeReturning(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Pick(FindMethods(target.GetType(), name), value);
			return m == null ? null : Call(target, m, value);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && Invoke(c, name, value)) received = true;
			return received;
		}

		// ---------- coroutines ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			if (c.finished) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.finished) { Finish(c); return; }
			object yielded = c.routine.Current;
			c.waitFrame = Time.frameCount + 1;
			c.waitTime = -1f;
			c.waitFor = null;
			c.endOfFrame = false;
			if (yielded is WaitForSeconds) c.waitTime = Time.time + ((WaitForSeconds)yielded).seconds;
			else if (yielded is WaitForEndOfFrame) { c.endOfFrame = true; c.waitFrame = inFrame ? Time.frameCount : Time.frameCount + 1; }
			else if (yielded is Coroutine) c.waitFor = yielded;
			else if (yielded is IEnumerator) c.waitFor = StartCoroutine(c.owner, (IEnumerator)yielded, null);
			else if (yielded is AsyncOperation || yielded is WWW) c.waitFor = yielded;
			if (c.waitFor is Coroutine && ((Coroutine)c.waitFor).finished) c.waitFor = null;
		}

		static void Finish(Coroutine c)
		{
			c.finished = true;
			coroutines.Remove(c);
			foreach (Coroutine parent in coroutines.ToArray())
				if (parent.waitFor == c && !parent.finished) { parent.waitFor = null; Advance(parent); }
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && which(c)) { c.finished = true; coroutines.Remove(c); }
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.finished) return false;
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.finished = true; coroutines.Remove(c); return false; }
			if (c.endOfFrame != endOfFrame) return false;
			if (Time.frameCount < c.waitFrame) return false;
			if (c.waitTime >= 0f && Time.time < c.waitTime) return false;
			if (c.waitFor is Coroutine) return ((Coroutine)c.waitFor).finished;
			if (c.waitFor is AsyncOperation) return ((AsyncOperation)c.waitFor).isDone;
			if (c.waitFor is WWW) return ((WWW)c.waitFor).isDone;
			return true;
		}

		static void CoroutinePass(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (Ready(c, endOfFrame)) Advance(c);
		}

		// ---------- destruction ----------

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void DestroyPass()
		{
			foreach (KeyValuePair<Object, float> p in pendingDestroys.ToArray())
			{
				if (p.Value > Time.time) continue;
				pendingDestroys.Remove(p);
				if (p.Key) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray()) Disable(c);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (!c.destroyed) { if (c.awoken) Invoke(c, "OnDestroy", null); Forget(c); }
				foreach (GameObject g in tree) { g.destroyed = true; gameObjects.Remove(g); }
				Transform parent = go.transform.parent;
				if (parent != null) parent.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				Disable(comp);
				if (comp.awoken) Invoke(comp, "OnDestroy", null);
				Forget(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			Invoke(obj, "OnDisable", null);
			Invoke(obj, "OnDestroy", null);
			obj.destroyed = true;
			assets.Remove(obj);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.ChildrenSnapshot()) Collect(child.gameObject, list);
		}

		// ---------- finding ----------

		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in gameObjects)
			{
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
				{
					if (c.destroyed || !type.IsInstanceOfType(c)) continue;
					list.Add(c);
				}
			}
			foreach (Object a in assets) if (!a.destroyed && type.IsInstanceOfType(a)) list.Add(a);
			return list.ToArray();
		}

		// ---------- cloning ----------

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			loadingDepth++;
			try
			{
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				clone.transform.localPosition = position ?? source.transform.position;
				clone.transform.localRotation = rotation ?? source.transform.rotation;
				clone.transform.localScale = source.transform.lossyScale;
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			finally { loadingDepth--; }
			if (loadingDepth == 0) Refresh(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.layer = source.layer;
			go.tag = source.tag;
			go.activeSelfState = source.activeSelfState;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachTo(go);
				go.components.Add(copy);
				map[c] = copy;
				if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
			}
			foreach (Transform child in source.transform.ChildrenSnapshot()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			Object uo = value as Object;
			if (uo != null) { Object mapped; return map.TryGetValue(uo, out mapped) ? mapped : value; }
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			if (type.IsArray)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object o in (IList)value) list.Add(CopyValue(o, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			// A serialized field whose class is neither a List<> nor marked Serializable is set to
			// null on the clone here, while Unity leaves such a field out of serialization, so the
			// clone keeps the value its constructor gives.
			return null;
		}

		// ---------- scenes ----------

		internal static int SceneIndex(string name)
		{
			for (int i = 0; i < scenes.Count; i++) if (scenes[i].Key == name) return i;
			return -1;
		}

		internal static AsyncOperation QueueLoad(string name, int index, bool additive, bool async)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			PendingLoad load = new PendingLoad { index = index, additive = additive, frame = Time.frameCount + (async ? 1 : 0) };
			if (async) load.op = new AsyncOperation();
			pendingLoads.Add(load);
			return load.op;
		}

		static void LoadPass()
		{
			foreach (PendingLoad load in pendingLoads.ToArray())
			{
				if (load.frame > Time.frameCount) continue;
				pendingLoads.Remove(load);
				LoadNow(load.index, load.additive);
				if (load.op != null) load.op.Complete();
			}
		}

		internal static void LoadNow(int index, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in gameObjects.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				Application.loadedLevel = index;
				Application.loadedLevelName = scenes[index].Key;
			}
			Build(scenes[index].Value);
			if (!additive)
			{
				foreach (GameObject go in gameObjects.ToArray())
					if (!go.destroyed) Send(go, "OnLevelWasLoaded", index);
			}
		}

		// ---------- frames ----------

		static void PhasePass(string message, bool needStarted)
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || !c.enabledCalled || !(c is MonoBehaviour)) continue;
					if (needStarted && !c.started) continue;
					Invoke(c, message, null);
				}
			}
		}

		static void StartPass()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (GameObject go in gameObjects.ToArray())
				{
					if (go.destroyed || !go.activeInHierarchy) continue;
					foreach (Component c in go.components.ToArray())
					{
						if (c.destroyed || c.started || !c.enabledCalled || !(c is MonoBehaviour)) continue;
						c.started = true;
						any = true;
						Invoke(c, "Start", null);
					}
				}
			}
		}

		internal static void Frame(float dt)
		{
			DestroyPass();
			inFrame = true;
			try
			{
				Time.Advance(dt);
				Input.BeginFrame();
				StartPass();
				// FixedUpdate runs exactly once per frame, whatever dt is, unlike Unity, which
				// calls it zero or more times per frame according to the fixed timestep.
				PhasePass("FixedUpdate", true);
				PhasePass("Update", true);
				CoroutinePass(false);
				foreach (Animation a in FindObjects(typeof(Animation), false)) a.Tick();
				foreach (WWW w in WWW.pending.ToArray()) w.Tick();
				PhasePass("LateUpdate", true);
				CoroutinePass(true);
				DestroyPass();
				LoadPass();
			}
			finally { inFrame = false; }
		}
	}
}
