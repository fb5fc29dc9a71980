/// <summary>
/// One level button on the map. UpdateStatus reads TFLevelManager to set the icon's number,
/// padlock, stars, score and challenge badge, and plays the unlock animation for a newly unlocked
/// level. A touch arrives as OnPress and then OnRelease. Pressing a locked icon wiggles the
/// padlock, and releasing it offers to buy the unlock; releasing an unlocked icon starts the level.
/// UnlockLevel handles the answer to that purchase question, spends the cost and refreshes with the
/// animation. The static UnlockAnimCompleteCallBacks is shared by every icon.
/// </summary>
public class FELevelIcon : UnityEngine.MonoBehaviour
{

	public delegate void UnlockAnimComplete(FELevelIcon level);
    public TFLevelManager.AreaType area = TFLevelManager.AreaType.freestyle;
    public TDQuad star1;
    public TDQuad star2;
    public TDQuad star3;
    public UnityEngine.GameObject locked;
    public CCText levelText;
    public CCText score;
    public FEBadge badge;
    public int series;
    public int level;
    public int userLevelNo;
    public bool wholeSeries;
    private bool showLock;
    /// <summary>
    /// Seconds left in the padlock wiggle; while it is above zero, further presses on a locked icon
    /// do nothing.
    /// </summary>
    private float lockTweenTime;
    /// <summary>
    /// Set by UpdateStatus, so the scene-loaded callback skips its refresh when the icon was
    /// already updated.
    /// </summary>
    private bool initialized;
    private TFStunts.StuntDef needToUnlock;
    private FEShop.OpenShopData openShopData;

    /// <summary>
    /// One callback for all icons; FELevelGroup also checks it for null to decide whether to
    /// animate unlocks.
    /// </summary>
    public static FELevelIcon.UnlockAnimComplete UnlockAnimCompleteCallBacks = null;

    private void Start()
    {
        // Defers the first refresh until the LevelDefinitions scene has loaded.
        UtilsScene.CallWhenLoaded("LevelDefinitions", new UtilsScene.SceneLoaded(this.LevelDefinitionsLoaded));
    }

    private void Update()
    {
        if (this.lockTweenTime > 0.0f)
        {
            this.lockTweenTime -= UnityEngine.Time.deltaTime;
            // Clamped to exactly 0 because OnPress tests for equality with 0 before starting
            // another wiggle.
            if (this.lockTweenTime < 0.0f)
            {
                this.lockTweenTime = 0.0f;
            }
        }
    }

    private void LevelDefinitionsLoaded(object userData)
    {
        if (!this.initialized)
        {
            this.UpdateStatus(false);
        }
    }

    public void SetSeries(int series)
    {
        this.series = series;
        this.UpdateStatus(false);
    }

    public void OnEnter()
    {
        this.UpdateStatus(false);
    }

    public void OnLeave()
    {
    }

    private void OnShowUnlockFSMStateComplete()
    {
        // Passes this icon to the shared static callback, when one is registered.
        if (UnlockAnimCompleteCallBacks != null)
        {
            UnlockAnimCompleteCallBacks(this);
        }
    }

    public void UpdateStatus(bool ShowAnim)
    {
        this.initialized = true;
        if (this.levelText)
        {
            if (this.wholeSeries)
            {
                // The "Series " prefix is a literal, not a Language lookup.
                this.levelText.Text = "Series " + this.userLevelNo.ToString();
            }
            else
            {
                this.levelText.Text = this.userLevelNo.ToString();
            }
        }
        TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
        if (this.score)
        {
            // A score is shown only on whole-series icons whose consecutive total is above zero;
            // otherwise the label is hidden.
            bool showScore = false;
            if (this.wholeSeries)
            {
                int consecutiveTotalScore = levelManager.GetConsecutiveTotalScore(this.series, this.area);
                if (consecutiveTotalScore > 0)
                {
                    showScore = true;
                    this.score.Text = consecutiveTotalScore.ToString();
                }
            }
            this.score.gameObject.active = showScore;
        }
        int numLevels = levelManager.GetNumLevels(this.series, this.area);
        bool newlyUnlocked = false;
        if (this.wholeSeries)
        {
            UnityEngine.Debug.LogError("This code path is no longer supported tell JQ it's called!");
        }
        else
        {
            // The level is locked when its area has no levels or the level is not unlocked; with
            // numLevels 0 it is always locked.
            this.showLock = !(numLevels > 0 && levelManager.IsLevelUnLocked(this.series, this.area, this.level));
            if (!this.showLock)
            {
                // Only unlocked levels are checked for the newly-unlocked flag.
                newlyUnlocked = levelManager.IsLevelNewlyUnLocked(this.series, this.area, this.level);
            }
            int numStars = levelManager.GetNumStars(this.series, this.area, this.level);
            // Each star needs that many earned stars; with 2 stars, star1 and star2 are on and
            // star3 is off.
            this.star1.enabled = (numStars >= 1);
            this.star2.enabled = (numStars >= 2);
            this.star3.enabled = (numStars >= 3);
        }
        if (base.enabled)
        {
            // The padlock also stays shown for a newly unlocked level, so its unlock animation has
            // something to play on. It is updated only while this component is enabled.
            this.locked.SetActiveRecursively(this.showLock || newlyUnlocked);
        }
        // Restarts the padlock state machine with ShowUnlock set, then clears the newly-unlocked
        // flag so the animation plays once. Without ShowAnim the flag stays set and the padlock
        // stays shown.
        if (newlyUnlocked && ShowAnim)
        {
            PlayMakerFSM lockFsm = this.locked.GetComponent<PlayMakerFSM>();
            lockFsm.SendEvent("Restart");
            lockFsm.FsmVariables.GetFsmBool("ShowUnlock").Value = true;
            levelManager.ClearLevelNewlyUnLocked(this.series, this.area, this.level);
        }
        if (this.badge)
        {
            TFLevelDefinition level = levelManager.GetLevel(this.series, this.area, this.level);
            // The badge shows how many challenges the level has.
            this.badge.Number = level.challenges.Count;
        }
    }

    private void OnRelease(UIUser user)
    {
        if (this.showLock)
        {
            
            // Until level 1 of group1 in series 1 is completed, a locked icon shows only a prompt
            // and offers no purchase.
            if (!UtilsMonoSceneSingleton<TFLevelManager>.Instance.IsLevelCompleted(1, TFLevelManager.AreaType.group1, 1))
            {
                UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("CompleteFirstLevel"), Language.Get("Ok"), null, null, null, true, FEQuestion.Characters.Coach);
            }
            else
            {
                TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(this.series, this.area, this.level);
                int unlockCost = level.GetUnlockCost();
                int num = FEHUDPopUps.ConvertToCoins2(unlockCost);
                string question;
                // A positive ConvertToCoins2 amount is shown in red and uses the Coins2 purchase
                // path in UnlockLevel; otherwise the raw cost is shown in yellow.
                if (num > 0)
                {
                    question = string.Format(Language.Get("QuestionUnlockLevel"), SpecialChars.MakeRed(SpecialChars.CoinDyslexic(false) + num.ToString()));
                }
                else
                {
                    question = string.Format(Language.Get("QuestionUnlockLevel"), SpecialChars.MakeYellow(SpecialChars.CoinDyslexic(false) + unlockCost.ToString()));
                }
                // UnlockLevel is passed as the answer handler, and num > 0 is passed on as a flag.
                UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(question, Language.Get("Cancel"), Language.Get("Ok"), 
                    "", UnlockLevel, null, true, 
                    FEQuestion.Characters.Bouncer, (num > 0), null);
            }
            
        }
        else
        {
            // OnLeave runs before the level is started.
            this.OnLeave();
            UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(
                user, 
                this.series, 
                this.area, 
                this.level, 
                this.wholeSeries);
        }
    }

    public void UnlockLevel(int answer, object userData)
    {
        // Acts only on answer 2; any other answer does nothing.
        if (answer == 2)
        {
            TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(this.series, this.area, this.level);
            int unlockCost = level.GetUnlockCost();
            int num = FEHUDPopUps.ConvertToCoins2(unlockCost);
            if (num > 0)
            {
                // The purchase goes ahead only if it is affordable; otherwise this method does
                // nothing more.
                if (UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford2(num, string.Empty))
                {
                    // The order is unlock, spend, refresh with the animation, then log.
                    level.SetUnlocked(true);
                    UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins2(num);
                    this.UpdateStatus(true);


                    // Packs series, area and level into one value; series 2, area 3 and level 5
                    // give 2000 + 30 + 5 = 2035.
                    TFMetrics.LogEvent("BuyLevel", false, "Level",
                        (this.series * 1000) + ((int)this.area * 10) + this.level);
                }
            }
            else if (UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford(unlockCost, string.Empty))
            {
                level.SetUnlocked(true);
                UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins(unlockCost);
                this.UpdateStatus(true); 


                TFMetrics.LogEvent("BuyLevel", false, "Level",
                    (this.series * 1000) + ((int)this.area * 10) + this.level);
            }
        }
    }

    private void OnPress(UIUser user)
    {
        // Without a padlock object a press does nothing.
        if (this.locked)
        {
            if (this.showLock)
            {
                // A new wiggle starts only when no earlier one is still counting down; presses
                // during a wiggle make no sound.
                if (this.lockTweenTime == 0.0f)
                {
                    this.lockTweenTime = 1f;
                    // Rotates the padlock 45 degrees about z, relative to its current rotation.
                    // The tween ignores the time scale, so it runs while the game is paused.
                    Go.to(this.locked.transform, this.lockTweenTime, new GoTweenConfig().setEaseType(GoEaseType.FollowThroughBack).localRotation(new UnityEngine.Vector3(0f, 0f, 45f), true).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("ErrorLocked", 1f, 1f);
                    return;
                }
            }
            else
            {
                // An unlocked icon gets a relative scale tween, plus accept and rev sounds.
                Go.to(base.transform, 1f, new GoTweenConfig().setEaseType(GoEaseType.FollowThroughBack).scale(new UnityEngine.Vector3(0.25f, 0.25f, 0f), true).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnAccept();
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("RevForward", 1f, 1f);
            }
        }
    }
} 
