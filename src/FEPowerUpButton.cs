/*
 * Shows one power-up slot on the power-up screen. Setup reads the icon, cost, owned count and lock
 * state from the power-up manager. It then decides whether the slot is allowed: a locked power-up
 * never is, and any other needs the current level to permit it and the manager to report it of
 * use. The first time an allowed offensive power-up appears, it asks an intro question and selects
 * the power-up on the screen. Presses on locked slots play an error sound, and releases toggle the
 * power-up on the screen.
 */
using UnityEngine;

public class FEPowerUpButton : MonoBehaviour
{
	public CCText costText;
	public TFPowerUpBase.powerUpType powerUp;
	public FEPowerUpScreen screen;
	public TDQStretch icon;
	public CCText ownedText;
	public GameObject highlight;
	public GameObject allowed;
	public GameObject locked;
	private bool selected = false;
	private bool allow = false;
	private bool isLocked = false;
	
	public bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			if(value != selected)
			{
				selected = value;
				if(highlight)
					highlight.SetActiveRecursively(selected);
			}
		}
	}
	
	public void Start( )
	{
		if(highlight)
			highlight.SetActiveRecursively(selected);
		
		// Only runs when no screen was assigned; it walks up the parents until one has
		// FEPowerUpScreen, leaving null if the root is passed.
		for(Transform t = transform.parent; t != null && screen == null; t = t.parent)
		{
			screen = t.gameObject.GetComponent< FEPowerUpScreen >();
		}
		
		Setup(powerUp);
	}
	
	public void Setup(TFPowerUpBase.powerUpType powerUp)
	{
		icon.Bitmap = UtilsMonoSceneSingleton< TFPowerUpManager >.Instance.GetBitmap(powerUp);
		this.powerUp = powerUp;
		int cost = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetCost(powerUp);
		if(costText)
		{
			// The cost label is hidden when the cost is zero or less.
			costText.gameObject.SetActiveRecursively(cost > 0);
			costText.Text = cost.ToString();
		}
		int owned = UtilsMonoSceneSingleton< TFPowerUpManager >.Instance.GetNumPowerUpsOwned(powerUp);
		
		if(ownedText)
		{
			ownedText.gameObject.SetActiveRecursively(owned > 0);
			ownedText.Text = owned.ToString();
		}
		
		isLocked = false;
		if(locked)
		{
			isLocked = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetIsPowerUpLocked(powerUp);
			locked.SetActiveRecursively(isLocked);
		}
		
		// Locked power-ups skip the level check and are not allowed.
		allow = false;
		if(!isLocked)
		{
			allow = UtilsMonoSceneSingleton< TFLevelManager >.Instance.CurrentLevel.DoesLevelAllowPowerup(powerUp);
		}
		
		// Even if the level permits it, the manager must also report the power-up as of use.
		allow &= UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetIsPowerUpOfUse(powerUp);
		
		// Only types ordered before defense in the enum get an intro.
		if(allow  && powerUp < TFPowerUpBase.powerUpType.defense)
		{
			// check introduced (key should be powerUp name appended with E for enemy specific, e.g. IntroPU_slow for standard and IntroPUE_slow for level specific)
			string introKey = "IntroPUE_" + powerUp.ToString();
		
			// The enemy-specific "IntroPUE_" key is preferred, falling back to the standard one.
			if(!Language.ContainsKey(introKey)) {
				introKey = "IntroPU_" + powerUp.ToString();
			}
			// show the popup with details while there is no other popup
			if(TDPlayerPrefs.GetInt(introKey, 0) == 0 && !FEQuestion.Instance.IsOpen()) 
			{
				FEQuestion.Instance.Ask(Language.Get(introKey), Language.Get("Ok"), string.Empty, null, null, true, FEQuestion.Characters.Sponser);
				// Stored as 1 so this intro is not asked again.
				TDPlayerPrefs.SetInt(introKey, 1);
				screen.Select(powerUp);
			}
		}
		
		if(allowed)
		{
			// This object is shown only for a slot that is neither allowed nor locked.
			allowed.SetActiveRecursively(!allow && !isLocked);
		}
	}
	
	void OnPress()
	{
		if(UtilsMonoSceneSingleton< TFPowerUpManager >.Instance.GetIsPowerUpLocked(powerUp))
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnError();
		}
	}
	
	void OnRelease()
	{
		if(powerUp == TFPowerUpBase.powerUpType.max)
			return;
		screen.TogglePowerUp(powerUp);
	}
}
