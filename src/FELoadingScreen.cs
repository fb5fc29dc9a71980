using System.Collections;
using UnityEngine;

/// <summary>
/// The "Loading" screen. Entered, it loads the current level, which its caller has chosen, and
/// starts it: an attempt is counted and the level in progress is marked started. The loader tells
/// who sent the player here.
/// </summary>
public class FELoadingScreen : UtilsMonoSceneSingleton<FELoadingScreen>
{
	public enum Loaders
	{
		Game,			// a level chosen on the map
		Retry,			// an endless level chosen for another go
		RetryDoLoad,	// a retry sent on by FERetryLoader
		StuntSchool		// the stunt school level chosen in the shop
	}

	public Loaders loader = Loaders.Game;

	/// <summary>
	/// Goes to the screen, or, when it is already the current one, enters it again in place.
	/// </summary>
	public void EnsureVisible(float delayInEnteringToScene, float delayHidingfromScene)
	{
		GameObject current = UtilsHistory.Instance.CurrentHistory();
		if (current && current.name == "Loading")
		{
			OnEnter();
		}
		else
		{
			UtilsHistory.Instance.GoTo("Loading", delayInEnteringToScene, delayHidingfromScene);
		}
	}

	public void OnEnter()
	{
		StartCoroutine(LoadCurrentLevel());
	}

	IEnumerator LoadCurrentLevel()
	{
		TFLevelManager levels = TFLevelManager.Instance;
		AsyncOperation load = levels.LoadLevel();
		if (load != null)
		{
			yield return load;
			levels.LevelLoaded();
		}
		levels.CurrentLevel.AddAttempt();
		TFLevelManager.SetLevelInProgressState(TFLevelManager.LevelInProgressStates.Started);
	}
}
