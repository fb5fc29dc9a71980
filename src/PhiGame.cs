using UnityEngine;

/// <summary>
/// The game's one-time start-up, called by every UtilsScene's Awake: it starts the parts that
/// nothing else starts. Later calls do nothing.
/// </summary>
public static class PhiGame
{
	private static bool initialised = false;

	public static void Init()
	{
		if (initialised) {
			return;
		}
		initialised = true;
		Debug.Log("PhiGame.Init");
		AdColonyProvider.StartUp();
		FBUserBasic.Initialize();
		User.Init();
		TFAchievementManager.Init();
		if (Application.platform == RuntimePlatform.Android && !TFGooglePlayServices.Exists()) {
			new GameObject("TFGooglePlayServices", typeof(TFGooglePlayServices));
		}
	}
}
