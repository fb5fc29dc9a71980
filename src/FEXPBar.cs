/*
 * Stores player XP in TDPlayerPrefs and animates a level bar toward it. AwardXP writes the new
 * total at once and reports whether it crosses the ceiling of the displayed level. Update then
 * eases displayedXP toward the stored value one level at a time, showing a level-up award pop-up
 * whenever the display reaches currentLevelXPMax and then reading the next level's range. When the
 * display has caught up and no pop-up is open, the onComplete action saved by a level-up award
 * runs once. GetCurrentLevel holds the level curve that every level and range query uses.
 */
using UnityEngine;

public class FEXPBar : UtilsMonoSceneSingleton<FEXPBar>
{
	private const float level1MaxXP = 80.0f;
	private const float levelXPMultiplier = 1.2f;
	private const float levelXPPower = 1.05f;
	
	public FESliderBar xpSlider;	
	public GameObject xpParticles;
	
	public CCText xpText;
	public CCText lvlText;
	
	/// <summary>
	/// The XP currently drawn on the bar; it lags behind xp and is capped at the current level's
	/// ceiling, so each level-up is shown separately.
	/// </summary>
	float displayedXP;
	bool visible;
	
	/// <summary>
	/// The cumulative XP at which the displayed level ends; AwardXP compares against whatever
	/// SetupXPBar or UpdateXPBar last stored here.
	/// </summary>
	float currentLevelXPMax;
	System.Action onComplete;
	
	static float xp
	{
		get
		{
			// Read fresh on every access, so a write made by AwardXP is seen by the next Update.
			return TDPlayerPrefs.GetFloat("PlayerXP", 0.0f);
		}
	}
	
	public static float GetXP()
	{
		return xp;
	}
	
	public override void Init ()
	{
	}
	
	void Start()
	{
		xpParticles.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if(visible)
		{
			if(displayedXP != xp)
			{
				if(!xpParticles.activeSelf)
				{
					xpParticles.SetActive(true);
				}
				float target;
				// Capping the target at the ceiling makes the bar stop at the end of the level
				// even when several levels were earned.
				if(xp >= currentLevelXPMax)
				{
					target = currentLevelXPMax;
				}
				else
				{
					target = xp;
				}
				// Gaps smaller than twice deltaTime, or negative gaps, snap straight to the
				// target. Otherwise Lerp covers about 2*deltaTime of the gap each frame, which is
				// about 3% at 60 frames per second, so the bar slows as it nears the target.
				float snapThreshold = Time.deltaTime * 2.0f;
				if((target - displayedXP) < snapThreshold)
				{
					displayedXP = target;
				}
				else
				{
					displayedXP = Mathf.Lerp(displayedXP, target, Time.deltaTime * 2.0f);
				}
				
				// Reaching the ceiling shows the award. UpdateXPBar(true) then recomputes from
				// displayedXP, which now falls in the next level, and that raises
				// currentLevelXPMax.
				if(displayedXP >= currentLevelXPMax)
				{
					FEMissionAward awardPopUp = FEResultsScreen.Instance.GetAwardPopUp();
                	awardPopUp.Show(ShowAwardComplete, 1, 1, Language.Get("LevelUpAward"), string.Empty, 1, false);
					UpdateXPBar(true);
				}
				else
				{
					UpdateXPBar(false);
				}
			}
			else
			{
				if(xpParticles.activeSelf)
				{
					xpParticles.SetActive(false);
				}

				// Waits until FEPopUp reports no current pop-up. The field is cleared before the
				// call, so the action runs only once even if the callback stores a new one.
				if (onComplete != null && FEPopUp.GetCurrentPopupDetails() == null)
				{
					System.Action callback = onComplete;
					onComplete = null;
					callback();
				}
			}
		}
	}


	void CheckForStuntUnlocks()
	{
		TFStunts.Stunts newUnlock;
		int amount;
		float currentXP;
		float requiredXP;
		float totalXPInLevel;
		// Uses displayedXP, which equals the start of the new level after a level-up, so the check
		// is for the level just reached.
		int level = GetCurrentLevel(displayedXP, out currentXP, out requiredXP, out totalXPInLevel);

		if (TFStunts.StuntUnlocked (level, out newUnlock, out amount))
		{
			TFStunts.StuntDef stunt = new TFStunts.StuntDef(newUnlock, amount, TFBikeRotation.RotationType.none);

			string unlockText = string.Format(Language.Get("Stunt_Unlocked"), TFStunts.GetStuntString(newUnlock, amount == 2));

		    UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(unlockText,
                                                             Language.Get("Mechanic_Go_To_Shop"),
                                                             Language.Get("ButtonNotNow"),
                                                             UnlockQuestionAnswered,
                                                             stunt,
                                                             true,
                                                             FEQuestion.Characters.Coach);
		}
	}

	private void UnlockQuestionAnswered(int answer, object userData)
	{
		// On answer 1, the results screen transition is enabled and the shop opens on the unlocked
		// stunt.
		if(answer==1)
		{
			FEScreenTransition transition = FEResultsScreen.Instance.GetComponent<FEScreenTransition>();
			transition.enabled = true;

			TFStunts.StuntDef stunt = userData as TFStunts.StuntDef;

			ShopItem item = FEShop.GetStunt(stunt);

			FEShop.OpenOnItem(item);
		}
	}

	void SetLevelText ()
	{
		float currentXP;
		float requiredXP;
		float totalXPInLevel;
		int level = GetCurrentLevel(displayedXP, out currentXP, out requiredXP, out totalXPInLevel);
		
		lvlText.Text = Language.Get("XPBarLevel") + " " + level;
	}

	void ShowAwardComplete ()
	{
		CheckForStuntUnlocks();
	}

    public void SetVisible(bool setVisible)
    {
        if (setVisible)
        {
            SetupXPBar();
        }
        visible = setVisible;
    }

    public bool AwardXP(float xpAwarded, System.Action onComplete)
    {
		float currentXP = xp;
			
		// A zero award changes nothing and reports no level-up; negative awards are still written.
		if(xpAwarded == 0.0f)
		{
			return false;
		}
		
        currentXP += xpAwarded;
		
		TDPlayerPrefs.SetFloat("PlayerXP", currentXP);
		
		// onComplete is kept only when a level-up occurs, and Update calls it once the bar has
		// caught up.
		bool levelup = currentXP >= currentLevelXPMax;
		
		if (levelup)
		{
			this.onComplete = onComplete;
		}

		return levelup;
	}
	
	void SetupXPBar()
	{
		float _currentXP;
		float _reqXP;
		float _totalXP;
		int level = GetCurrentLevel(xp, out _currentXP, out _reqXP, out _totalXP);
		xpSlider.Max = _reqXP;
		xpSlider.CurrentValue = _currentXP;
		displayedXP = xp;
		
		currentLevelXPMax = _totalXP;
		SetLevelText();
	}
	
	void UpdateXPBar(bool levelUp)
	{
		float _currentXP;
		float _reqXP;
		float _totalXP;
		int level = GetCurrentLevel(displayedXP, out _currentXP, out _reqXP, out _totalXP);
		xpSlider.Max = _reqXP;
		xpSlider.CurrentValue = _currentXP;
		currentLevelXPMax = _totalXP;
		SetLevelText();
	}
	
	public static int GetPlayerLevel ()
	{
		float currentXP;
		float requiredXP;
		float totalXPInLevel;
		return GetCurrentLevel(GetXP(), out currentXP, out requiredXP, out totalXPInLevel);
	}
	
	public static float GetTotalXPForLevel ()
	{
		float currentXP;
		float requiredXP;
		float totalXPInLevel;
		GetCurrentLevel(GetXP(), out currentXP, out requiredXP, out totalXPInLevel);
		return totalXPInLevel;
	}
	
	/// <summary>
	/// Walks level ranges upward from level 1, which spans 0 to 80 XP; each following range is the
	/// previous range's size raised to the power 1.05. Example: 80^1.05 is about 99.6, so level 2
	/// spans 80 to about 179.6, and XP 100 gives level 2 with currentXPInLevel 20 and
	/// totalXPForLevel about 179.6.
	/// </summary>
	static int GetCurrentLevel (float currentDisplayedXP, out float currentXPInLevel, out float requiredXPForLevel, out float totalXPForLevel)
	{
		bool foundLevel = false;
		float levelMax = level1MaxXP;
		float levelMin = 0.0f;
		int level = 1;

		while(!foundLevel)
		{
			if(currentDisplayedXP < levelMax)
			{
				foundLevel = true;	
			}
			else
			{
				float previousLevelMin = levelMin;
				levelMin = levelMax;
				levelMax += Mathf.Pow(levelMax-previousLevelMin, levelXPPower);
				level++;
			}
		}
		currentXPInLevel = (currentDisplayedXP - levelMin);
		requiredXPForLevel = levelMax - levelMin;
		// Rounds the range size up to a whole number for the slider: 99.59 rounds to 100 and stays
		// 100, while 99.3 rounds to 99 and then becomes 100.
		float roundedRequired = Mathf.RoundToInt(requiredXPForLevel);
		if(roundedRequired < requiredXPForLevel)
		{
			requiredXPForLevel = roundedRequired + 1.0f;
		}
		else
		{
			requiredXPForLevel = roundedRequired;
		}
		totalXPForLevel = levelMax;
		return level;
	}
}
