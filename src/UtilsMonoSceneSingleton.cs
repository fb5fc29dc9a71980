using UnityEngine;

/// <summary>
/// A MonoBehaviour that one object of the scene holds. Instance finds it (inactive ones too) and
/// runs Init once before it is used; the scene's own object goes when the scene does.
/// </summary>
public class UtilsMonoSceneSingleton<T> : MonoBehaviour where T : UtilsMonoSceneSingleton<T>
{
	private static T instance;
	private bool initialised = false;

	public static T Instance {
		get {
			if (instance == null) {
				instance = Find();
				if (instance == null) {
					Debug.LogError("No " + typeof(T).Name + " in the scene");
					return null;
				}
			}
			instance.EnsureInit();
			return instance;
		}
	}

	public static bool Exists() {
		return instance != null || Find() != null;
	}

	private static T Find() {
		Object[] found = Resources.FindObjectsOfTypeAll(typeof(T));
		return found.Length > 0 ? (T)found[0] : null;
	}

	void Awake() {
		if (instance == null) {
			instance = (T)this;
		}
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
