using UnityEngine;

/// <summary>
/// Scene 0's script. Once every scene is loaded it enters the first screen, closes the splash and
/// tells the listeners, once.
/// </summary>
public class FirstScene : MonoBehaviour
{
	public string firstScreen = "Menu";

	private static bool splashClosed = false;

	/// <summary>
	/// Handlers may remove themselves while it runs.
	/// </summary>
	public static System.Action onSplashClosed = null;

	public static bool IsSplashClosed()
	{
		return splashClosed;
	}

	void Start()
	{
		UtilsScene.CallWhenLoaded("ALLLOADED", new UtilsScene.SceneLoaded(OnAllLoaded));
	}

	void OnAllLoaded(object userData)
	{
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo(firstScreen);
		UtilsSplash.Close();
		splashClosed = true;
		if (onSplashClosed != null) {
			onSplashClosed();
		}
	}
}
