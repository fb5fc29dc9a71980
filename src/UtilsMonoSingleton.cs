using UnityEngine;

/// <summary>
/// A MonoBehaviour that lasts across level loads. Instance finds the one there is, or makes one on
/// its own object, and runs Init once before it is used.
/// </summary>
public class UtilsMonoSingleton<T> : MonoBehaviour where T : UtilsMonoSingleton<T>
{
	private static T instance;
	private bool initialised = false;

	public static T Instance {
		get {
			if (instance == null) {
				Object[] found = Resources.FindObjectsOfTypeAll(typeof(T));
				if (found.Length > 0) {
					instance = (T)found[0];
				}
				else {
					GameObject go = new GameObject(typeof(T).Name);
					instance = go.AddComponent<T>();
				}
			}
			instance.EnsureInit();
			return instance;
		}
	}

	public static bool Exists() {
		return instance != null || Resources.FindObjectsOfTypeAll(typeof(T)).Length > 0;
	}

	void Awake() {
		if (instance == null) {
			instance = (T)this;
		}
		else if (instance != this) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		EnsureInit();
	}

	private void EnsureInit() {
		if (!initialised) {
			initialised = true;
			Init();
		}
	}

	public virtual void Init() {
	}
}
