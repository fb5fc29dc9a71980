using UnityEngine;

/// <summary>
/// The running game: its camera, the rider's centre, a bike on trial, and the level
/// restart that the scene's pieces listen for (the restart button's "RestartLevel" message).
/// </summary>
public class TFGameMgr : UtilsMonoSceneSingleton<TFGameMgr>
{
	public delegate void ResetLevel();

	/// <summary>
	/// Static, so pieces of a level can listen before the manager exists.
	/// </summary>
	public static event ResetLevel ResetLevelEvent;

	public System.Action restartLevelCallBack;

	public Camera gameCamera;
	public GameObject steveCenter;

	private ShopItemBike trialBike;

	public Camera GetCurrentGameCamera()
	{
		return gameCamera;
	}

	public GameObject GetSteveCenter()
	{
		return steveCenter;
	}

	/// <summary>
	/// The bike is ridden on trial, its parts at level 0, until the level is left.
	/// </summary>
	public void SetTrialBike(ShopItemBike bike)
	{
		trialBike = bike;
		UtilsMonoSceneSingleton<TFBikeManager>.Instance.SetBikeToTrialBike(bike.definition);
	}

	/// <summary>
	/// Ends the run: the in-game sounds stop and a trial bike is given back for the player's own.
	/// </summary>
	public void LeaveLevel()
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopInGameSounds();
		if (trialBike != null)
		{
			trialBike = null;
			UtilsMonoSceneSingleton<TFBikeManager>.Instance.SetBikeToSavedBike();
		}
	}

	void RestartLevel()
	{
		if (restartLevelCallBack != null)
		{
			restartLevelCallBack();
		}
		if (ResetLevelEvent != null)
		{
			ResetLevelEvent();
		}
	}
}
