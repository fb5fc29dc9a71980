/*
 * Carries out one debug or settings command per button, chosen by the action field, when the
 * button is released. The two toggle actions write their label into the first CCText found among
 * the button's children. ChangeSwipe also refreshes that label in OnEnter, so it matches the
 * stored rotation mode.
 */
using UnityEngine;

public class FEOptionButton : MonoBehaviour
{
	public enum Actions
	{
		Reset,
		Unlock,
		FillTank,
		EmptyTank,
		ChangeSwipe,
		ToggleFuel,
		Tutorial
	}

	public Actions action;
	
	void OnEnter()
	{
		if (action == Actions.ChangeSwipe)
		{
			CCText buttonText = GetComponentInChildren<CCText>();
			SetRotationButtonText(TFBikeRotation.GetRotationControl(), buttonText);
		}
	}
	
	void OnEnable()
	{
	}
	
    /// <summary>
    /// Pressed release UI interface.
    /// </summary>
    /// <param name='user'>
    /// User.
    /// </param>
	void OnRelease(UIUser user)
	{
		switch (action)
		{
		case Actions.Reset:
			// Clears all saved preferences, then restores the starting unlocks and clears the
			// current bike.
			TDPlayerPrefs.DeleteAll();
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.InitialUnlock();
            UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike = null;
			break;
		case Actions.Unlock:
			// Grants fixed amounts of coins, petrol and Coins2, then unlocks every level.
			FEInfoBar.AwardCoins(99999);
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardPetrol(20);
			FEInfoBar.AwardCoins2(750);
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.UnlockAll();
			break;
		case Actions.FillTank:
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.FillTanks();
			break;
		case Actions.EmptyTank:
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.EmptyTanks();
			break;
		case Actions.ChangeSwipe:
			TFBikeRotation.ToggleRotationType();
			CCText buttonText = GetComponentInChildren<CCText>();
			SetRotationButtonText(TFBikeRotation.GetRotationControl(), buttonText);
			break;
		case Actions.ToggleFuel:
			TFBikePetrol.ToggleFuel();
			CCText fuelbuttonText = GetComponentInChildren<CCText>();
			if (TFBikePetrol.UsingFuel())
			{
				fuelbuttonText.Text = "Fuel: On";
			}
			else
			{
				fuelbuttonText.Text = "Fuel: Off";
			}
			break;
		case Actions.Tutorial:
			UtilsMonoSceneSingleton<FETutorialEndless>.Instance.Display(false);
			break;
		}
	}
	
	/// <summary>
	/// Rotation modes not listed here leave the text unchanged.
	/// </summary>
	void SetRotationButtonText(TFBikeRotation.RotationControl rotationCtrl, CCText btnText)
	{
		switch (rotationCtrl)
		{
		case TFBikeRotation.RotationControl.Swipe:
			btnText.Text = "Rotation: Swipe";
			break;
		case TFBikeRotation.RotationControl.Buttons:
			btnText.Text = "Rotation: Button";
			break;
		case TFBikeRotation.RotationControl.SwipeAndButtons:
			btnText.Text = "Rotation: Swipe + Button";
			break;
		}
	}
}
