/*
 * Drives one tappable group on the level-select map. UpdateStatus reads unlock, score, medal,
 * attempt and star data from TFLevelManager and pushes it into the score text, stars, badge,
 * slider, new marker and the lock's PlayMaker FSM. It also sets showLock, which OnPress and
 * OnRelease consult. UpdateStatus first runs once level definitions are loaded, and runs again
 * with an animation after UnlockArea buys the area. While locked, a release explains the lock or
 * offers a purchase through FEQuestion; while unlocked, it highlights the group or starts its
 * first level.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class FEMapGroup : MonoBehaviour
{
	/// <summary>
	/// Optional child object. GetCenter adds its localPosition to this object's world position,
	/// while Update measures the camera distance to its world position instead.
	/// </summary>
	public Transform center;
	public int series;
	public TFLevelManager.AreaType area = TFLevelManager.AreaType.freestyle;
	public GameObject locked;
	public GameObject padlock;
	public CCText score;
	public CCText areaName;
	public bool wholeSeries;
	public bool singleLevel;
	public FEBadge badge;

	public delegate void UnlockAnimComplete(FEMapGroup group);
	/// <summary>
	/// Static, so one lock manager can listen for every group at once. OnShowUnlockFSMStateComplete
	/// invokes it with the group whose unlock animation finished.
	/// </summary>
	public static UnlockAnimComplete UnlockAnimCompleteCallBacks = null;	//ugly but need some way to inform whoever is managing locks

	public static Transform cameraTransform;
	
	/// <summary>
	/// Example: with position (100,50,0) and a center whose localPosition is (10,-5,0), the result
	/// is (110,45,0).
	/// </summary>
	public Vector3 GetCenter()
	{
		// offset ourself to the center position
		Vector3 cntr = transform.position;
		if (center)
		{
			cntr += center.transform.localPosition;
		}
		
		return cntr;
	}
		
	/// <summary>
	/// Set by UpdateStatus and read by the press handlers. It starts true, so any input before the
	/// first UpdateStatus is treated as locked.
	/// </summary>
	private bool showLock = true;
	/// <summary>
	/// Seconds left on the lock shake. OnPress starts a new shake only when Update has counted this
	/// back down to exactly zero, which is why Update clamps it at zero.
	/// </summary>
	private float lockTweenTime = 0;

	private FESliderBar slider;
	public PlayMakerFSM bouncingArrowFSM;
	public GameObject newEffect;
	private PlayMakerFSM lockfsm;
	private bool initialized = false;
	private HutongGames.PlayMaker.FsmBool fsmUnlockedBool;
	private HutongGames.PlayMaker.FsmBool fsmShowUnlockBool;
	
	// Star variables
	public TDQuad star1;
	public TDQuad star2;
	public TDQuad star3;
	
	void Awake()
	{
		slider = GetComponent<FESliderBar>();
		// The locked object must carry a PlayMakerFSM with bool variables named Unlocked and
		// ShowUnlock. UpdateStatus writes both variables before restarting that FSM.
		lockfsm = locked.GetComponent<PlayMakerFSM>();
		fsmUnlockedBool = lockfsm.FsmVariables.GetFsmBool("Unlocked");
		fsmShowUnlockBool = lockfsm.FsmVariables.GetFsmBool("ShowUnlock");
	}
	
	void Start()
	{
		// need to wait for UpdateStatus until level definitions have been loaded
		UtilsScene.CallWhenLoaded("LevelDefinitions", LevelDefinitionsLoaded);
	}
	
	void Update()
	{
		if (lockTweenTime > 0)
		{
			lockTweenTime -= Time.deltaTime;
			if (lockTweenTime < 0)
			{
				lockTweenTime = 0;
			}
		}

		if (areaName && cameraTransform)
		{
			// Watch for when we change zoom mode
			Vector3 pos = cameraTransform.position - (center ? center.position : transform.position);
			pos.z = 0;
			float sqrDist = Vector3.SqrMagnitude(pos);
			bool isVisible = sqrDist < visDistSqr;
			
			if (areaName.gameObject.activeSelf != isVisible)
			{
				areaName.gameObject.SetActive(isVisible);
			}
			
			if (isVisible)
			{
				// The name stays fully opaque out to half of visDist, then fades linearly. With
				// visDist 600, a distance of 450 gives (450-300)*2=300 and alpha 1-300/600=0.5. At
				// 600 or more, the name is switched off.
				float dist = Mathf.Sqrt(sqrDist);
				dist = Mathf.Max(0, dist - (visDist * 0.5f)) * 2;
				float alpha = 1 - (dist / visDist);
				areaName.Color = UtilsColor.ReplaceAlpha(areaName.Color, alpha);
			}
		}
	}
	
	void LevelDefinitionsLoaded(object userData)
	{
		// Skipped if something already called UpdateStatus, so a later load callback cannot
		// overwrite that state with a non-animated refresh.
		if (!initialized)
		{
			UpdateStatus(false);
		}
	}
	
	public bool Unlocked()
	{
		// The group counts as unlocked when level 1 of its series and area is unlocked.
		return UtilsMonoSceneSingleton<TFLevelManager>.Instance.IsLevelUnLocked(series, area, 1);
	}
	
	public static float visDist = 600;
	/// <summary>
	/// This is computed once from visDist's initial value during static initialization. Assigning
	/// visDist later does not update it.
	/// </summary>
	public static float visDistSqr = visDist*visDist;
	
	public void UpdateStatus(bool showAnim)
	{
		initialized = true;
		TFLevelManager levelMgr = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		bool levelNotStarted = false;
		bool unlocked = levelMgr.IsLevelUnLocked(series, area, 1);		
		
		if (bouncingArrowFSM)
		{
			bool show = false;
			if (series == 1 && area == TFLevelManager.AreaType.group1)
			{
				// The arrow appears only on series 1 group1, while its level 2 is still locked and
				// the map is zoomed out.
				show = !levelMgr.IsLevelUnLocked(series, area, 2) && !UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.scrollMap.CurrentZoomInState;
			}
			bouncingArrowFSM.gameObject.SetActive(show);
			if (show)
			{
				bouncingArrowFSM.SendEvent("GameMgrshowArrow");
			}
		}
		
		if (score)
		{
			int scoreNumber = 0;
			if (wholeSeries || singleLevel)
			{
				if (wholeSeries)
				{
					scoreNumber = levelMgr.GetConsecutiveTotalScore(series, area);
				}
				else
				{
					scoreNumber = levelMgr.GetScore(series, area, 1);
				}
				// For series up to 3, the shown score is the larger of the stored score and the
				// player's own leaderboard score. Example: stored 0 and leaderboard 1200 shows
				// 1200.
				if (series <= 3)
				{
					// For the zero scores get it from the first leaderboard ( if it is higher then above )
					string leaderboardName = levelMgr.GetLeaderboardID(series, area, -1);
					if (leaderboardName != null && leaderboardName.Length > 0)
					{
						DLeaderboard leaderboard = DLeaderboard.GetLeaderboard(leaderboardName);
						if (leaderboard != null)
						{
							int lscore = leaderboard.GetOurScore();
							if (lscore > scoreNumber)
							{
								scoreNumber = lscore;
							}
						}
					}
				}
				else
				{
					Debug.LogWarning("When Ice levels implimented re-enable checking of leaderboard 4");
				}
			}
			// Update
			if (scoreNumber > 0)
			{
				score.Text = scoreNumber.ToString();
			}
			// A score of zero hides the text and leaves the old string in place.
			score.gameObject.SetActive(scoreNumber > 0);
		}
		
		// get how many levels are in this area
		int numLevels = levelMgr.GetNumLevels(series, area);
		bool showUnlockEffect = false;
		
		if (wholeSeries)
		{
			
			// The group is locked when the area has no levels or its first level is still locked.
			showLock = !(numLevels > 0 && unlocked);
			if (!showLock)
			{
				showUnlockEffect = levelMgr.IsLevelNewlyUnLocked(series, area, 1);
			}

			// Stars
			int med = levelMgr.GetMedal(series, area);
			// Medal value 1, 2 or 3 enables only the matching star. Any other value, such as 0,
			// disables all three.
			if (star1)
			{
				star1.enabled = (med == 1);
			}
			if (star2)
			{
				star2.enabled = (med == 2);;
			}
			if (star3)
			{
				star3.enabled = (med == 3);
			}

			if (badge)
			{
				DLeaderboard leaderboard = DLeaderboard.GetLeaderboard(levelMgr.GetLeaderboardID(series, area, -1));
				badge.Number = leaderboard.GetBadgeValue();
			}

			// check to see if this is the first go of the first unlocked level
			TFLevelDefinition level = levelMgr.GetLevel(series, area, 1);
			levelNotStarted = level.GetNumAttempts() == 0;
		}
		else
		{
			TFLevelArea levelArea = levelMgr.GetArea(series, area);
			if (singleLevel)
			{
				TFLevelDefinition level = levelMgr.GetLevel(series, area, 1);
				levelNotStarted = level.GetNumAttempts() == 0;

				// Stars
				int med = levelMgr.GetMedal(series, area);
				if (star1)
				{
					star1.enabled = (med == 1);
				}
				if (star2)
				{
					star2.enabled = (med == 2);;
				}
				if (star3)
				{
					star3.enabled = (med == 3);
				}

				if (badge)
				{
					DLeaderboard leaderboard = DLeaderboard.GetLeaderboard(levelMgr.GetLeaderboardID(series, area, -1));
					badge.Number = leaderboard.GetBadgeValue();
				}
			}
			else
			{
				// Groups that are neither a whole series nor a single level use the last unlocked
				// level for the new marker. Their badge shows the challenge count.
				TFLevelDefinition level = levelArea.GetLastUnlockedLevel();
				if(level != null)
				{
					levelNotStarted = level.GetNumAttempts() == 0;
				}
				if (badge)
				{
					badge.Number = levelArea.GetNumChallenges();
				}

				// Hide because we don't have star medals on Stadiums to show overall
				if (star1)
				{
					star1.enabled = false;
				}
				if (star2)
				{
					star2.enabled = false;
				}
				if (star3)
				{
					star3.enabled = false;
				}
			}
			
			showLock = !(numLevels > 0 && unlocked);
			if (!showLock)
			{
				showUnlockEffect = levelMgr.IsLevelNewlyUnLocked(series, area, 1);
			}
			
			int numStars = levelArea.GetNumLevelStars();
			if (slider)
			{
				slider.CurrentValue = numStars;
				// The slider measures earned level stars against three per level, so 5 levels
				// gives a maximum of 15.
				slider.Max = levelArea.GetNumLevels() * 3;
			}
		}
		
		if(areaName)
		{
			areaName.Text = levelMgr.GetGroupName(series, area);
		}
		
		// Shown only for an unlocked group whose relevant level has never been attempted.
		newEffect.SetActive(levelNotStarted && !showLock);
		if (locked != null)
		{
			// While an unlock effect is pending, the FSM is told the group is still locked, so the
			// unlock plays from the locked state.
			bool showUnlocked = !(showLock || showUnlockEffect);
			// The FSM is restarted only when the shown state changes or an animation is requested,
			// not on every refresh.
			if (fsmUnlockedBool.Value != showUnlocked || (showUnlockEffect && showAnim))
			{
				fsmUnlockedBool.Value = showUnlocked;
				fsmShowUnlockBool.Value = showUnlockEffect && showAnim;
				lockfsm.SendEvent("Restart");
				if (showUnlockEffect && showAnim)
				{
					// The newly-unlocked flag is cleared only when the animation is requested. A
					// call with showAnim false leaves it pending for a later animated call.
					UtilsMonoSceneSingleton<TFLevelManager>.Instance.ClearLevelNewlyUnLocked(series, area, 1);
				}
			}
		}
		else
		{
			Debug.LogWarning("locked is null in FEMapGroup");
		}
	}
	
	void OnShowUnlockFSMStateComplete()
	{
		Debug.Log("OnShowUnlockFSMStateComplete " + series + "," + area);
		if (UnlockAnimCompleteCallBacks != null)
		{
			Debug.Log("UnlockAnimCompleteCallBacks is set");
			UnlockAnimCompleteCallBacks(this);
		}
		else
		{
			Debug.Log("UnlockAnimCompleteCallBacks is  not set");
		}
	}
	
	void OnPress(UIUser user)
	{
		if (showLock)
		{
			// Allows at most one shake per second. A Go tween and an iTween punch both rotate the
			// lock 45 degrees around z.
			if (lockTweenTime == 0)
			{
				lockTweenTime = 1;
				
				Go.to(locked.transform, lockTweenTime, new GoTweenConfig()
				      .setEaseType(GoEaseType.Punch)
				      .localRotation(new Vector3(0, 0, 45), true)
				      .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
				
				iTween.PunchRotation(locked,  new Vector3(0,0,45), lockTweenTime);
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("ErrorLocked");
			}
		}
		else
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnAccept();
		}
	}
	
	void OnRelease(UIUser user)
	{
		// Any release hides the arrow if its FSM state name starts with Showing.
		if (bouncingArrowFSM && bouncingArrowFSM.Active && bouncingArrowFSM.ActiveStateName.StartsWith("Showing"))
		{
			bouncingArrowFSM.SendEvent("GameMgrhideArrow");
		}
		
		if (showLock)
		{
			TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(series, area, 1);
			string text = level.GetLockedText();
			if (text != null)
			{
				// A purchase is offered only when every area in the level's unlock requirement is
				// already unlocked. Otherwise the dialog just explains the lock.
				if (level.AreAllAreasInUnlockRequirementUnlocked())
				{
					int coins = level.GetUnlockCost();
					int coins2 = FEHUDPopUps.ConvertToCoins2(coins);
					// The price is shown in Coins2 whenever ConvertToCoins2 gives a positive
					// amount, and in coins otherwise. UnlockArea repeats the same choice when
					// charging.
					if (coins2 > 0)
					{
						text += "\n\n" + string.Format(
							Language.Get("QuestionUnlockArea"),
							SpecialChars.MakeRed(SpecialChars.CoinDyslexic() + coins2.ToString()));
					}
					else
					{
						text += "\n\n" + string.Format(
							Language.Get("QuestionUnlockArea"),
							SpecialChars.MakeYellow(SpecialChars.CoinDyslexic() + coins.ToString()));
					}
					// UnlockArea acts only on answer 2, the Ok button.
					UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(text,
					                            Language.Get("Cancel"),
					                            Language.Get("Ok"),
					                            string.Empty,
					                            UnlockArea, null, true, FEQuestion.Characters.Bouncer, coins2 > 0);
				}
				else
				{
					if (level.ScrollToStadiumAfterUnlockDlg())
					{
						// Listen we want you to go to the stadium
						UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(text,
						                            Language.Get("Ok"), GoToStadium, null);
					}
					else
					{
						UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(text, Language.Get("Ok"), null, null);
					}
				}
			}
		}
		else
		{
			if (wholeSeries)
			{
				// Whole-series groups start level 1 after 0.4 s, or immediately if the map is
				// already zoomed in.
				float delay = .4f;
				if(UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.scrollMap.CurrentZoomInState)
				{
					delay = 0f;
				}
				
				StartCoroutine(DelayedGoToLevel(user, delay));
			}
			else if (singleLevel && UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.scrollMap.CurrentZoomInState)
			{
				// When zoomed in, a single-level group starts play only in the freestyle area. In
				// other areas this branch just plays the sound.
				if(area == TFLevelManager.AreaType.freestyle)
				{
					// start first freestyle level
					UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, series, area, 1, false);
				}
			}
			else
			{
				UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.Highlight(this);
			}
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("RevForwardBig");
		}
	}
		
	public void GoToStadium(int answer, object userData)
	{
		FELevelSelectMapScreen.GoToStadium();
	}
	
	public void UnlockArea(int answer, object userData)
	{
		if (answer == 2) //ok
		{
			// The price is recomputed from the level here rather than carried through the dialog.
			TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(series, area, 1);
			int coins = level.GetUnlockCost();
			int coins2 = FEHUDPopUps.ConvertToCoins2(coins);
			if (coins2 > 0)
			{
				if (UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford2(coins2))
				{
					// Nothing happens if the player cannot afford it. On success the level is
					// unlocked, the price is spent and UpdateStatus plays the unlock animation.
					level.SetUnlocked(true);
					UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins2(coins2);
					UpdateStatus(true);
					// The metric id packs the location. Example: series 2 with area value 3 gives
					// 2*1000+3*10+1 = 2031.
					TFMetrics.LogEvent("BuyLevel", false, "Level", series*1000 + (int)area*10 + 1);
				}
			}
			else
			{
				if (UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford(coins))
				{
					level.SetUnlocked(true);
					UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins(coins);
					UpdateStatus(true);
					TFMetrics.LogEvent("BuyLevel", false, "Level", series*1000 + (int)area*10 + 1);
				}
			}
		
		}
	}
	
	public void OnDrag(UIUser user)
	{
		// Drags are passed to the scroll map, so dragging across a group still scrolls the map.
		UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDrag(user);
	}
	
	public void OnDragUpdate(UIUser user)
	{
		UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDragUpdate(user);
	}
	
	public void OnDragRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDragRelease(user);
	}
	
	IEnumerator DelayedGoToLevel(UIUser user, float delay)
	{
		// highlight
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.Highlight(this);
		
		// Disable ui
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Disable();
		
		// UI input stays disabled during the delay, so no second tap can act. It is re-enabled
		// before StartLevel is called.
		yield return new WaitForSeconds(delay);
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();

		Debug.Log ("GoToLevel");
		// go to first level
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, series, area, 1, wholeSeries);
	}
}
