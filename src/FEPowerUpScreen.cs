using UnityEngine;

/// <summary>
/// The power-up select screen: its FEPowerUpButtons, each highlighted while its power-up is chosen
/// for the next run.
/// </summary>
public class FEPowerUpScreen : MonoBehaviour
{
	FEPowerUpButton GetButton(TFPowerUpBase.powerUpType type)
	{
		foreach (FEPowerUpButton button in GetComponentsInChildren<FEPowerUpButton>(true))
		{
			if (button.powerUp == type)
			{
				return button;
			}
		}
		return null;
	}

	public void Select(TFPowerUpBase.powerUpType type)
	{
		GetButton(type).Selected = true;
	}

	/// <summary>
	/// A locked power-up stays off (its button's press played the error sound). Only one the level
	/// allows and the player owns or can afford is chosen; any chosen one can be dropped.
	/// </summary>
	public void TogglePowerUp(TFPowerUpBase.powerUpType type)
	{
		TFPowerUpManager powerUps = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance;
		FEPowerUpButton button = GetButton(type);
		if (powerUps.GetIsPowerUpLocked(type))
		{
			return;
		}
		if (!button.Selected && (!powerUps.GetIsPowerUpOfUse(type) || !UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.DoesLevelAllowPowerup(type)))
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnError();
			return;
		}
		button.Selected = !button.Selected;
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnClick();
	}
}
