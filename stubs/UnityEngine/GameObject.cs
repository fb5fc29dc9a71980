// Stand-in for UnityEngine (headless): GameObject, its components, activation and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool activeSelfState = true;
		Transform cachedTransform;
		string tagName = "Untagged";
		/// <summary>
		/// A plain field with no range check; Unity's layer setter rejects a value outside 0 to 31
		/// and logs an error instead of storing it.
		/// </summary>
		public int layer;

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			cachedTransform = new Transform();
			cachedTransform.AttachTo(this);
			this.components.Add(cachedTransform);
			World.gameObjects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return cachedTransform; } }

		public string tag
		{
			get { return tagName; }
			set
			{
				if (!ProjectSettings.IsTag(value)) throw new UnityException("Tag: " + value + " is not defined.");
				tagName = value;
			}
		}

		public bool activeSelf { get { return activeSelfState; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfState) return false;
				Transform p = cachedTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfState == value) return;
			activeSelfState = value;
			World.Refresh(this);
		}
		public void SetActiveRecursively(bool state)
		{
			SetActiveRecursivelyQuiet(state);
			World.Refresh(this);
		}
		void SetActiveRecursivelyQuiet(bool state)
		{
			activeSelfState = state;
			foreach (Transform child in transform.ChildrenSnapshot()) child.gameObject.SetActiveRecursivelyQuiet(state);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.AttachTo(this);
			components.Add(c);
			World.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public T[] GetComponents<T>() where T : class
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T) list.Add(c as T);
			return list.ToArray();
		}
		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => c as T);
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform child in transform.ChildrenSnapshot()) child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() where T : class { return GetComponentInParent(typeof(T)) as T; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!World.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool received = World.Send(this, methodName, parameter);
			foreach (Transform child in transform.ChildrenSnapshot())
				received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in World.gameObjects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					if (go.transform.parent != null && name.StartsWith("/")) continue;
					if (Transform.PathMatches(go.transform, path)) return go;
				}
				else if (go.name == name) return go;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			if (!ProjectSettings.IsTag(tag)) throw new UnityException("Tag: " + tag + " is not defined.");
			return World.gameObjects.FindAll(go => !go.destroyed && go.activeInHierarchy && go.tagName == tag).ToArray();
		}
	}
}
