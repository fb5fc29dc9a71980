/// <summary>
/// Runs the mission part of the results screen as a state machine stepped in Update.
/// SetChallengeStrings must run first: it caches the PlayMaker booleans, fills the three mission
/// texts and bars, and enters waitForStartupComplete. Update then takes the three active challenges
/// in turn. It awards each completed one, hands its FSM the replacement text and waits for that
/// FSM's animation flag to clear. Between steps, and after the third, a pop-up may take over. The
/// current state is saved in restoreStateAfterAward, and the pop-up's callback puts it back. When
/// nothing is left, interaction is enabled and missionsComplete is set.
/// </summary>
public class TFResultsScreenChallenges : UnityEngine.MonoBehaviour
{
	public CCText challenge1Text;
	public CCText challenge2Text;
	public CCText challenge3Text;
	public FESliderBar[] missionsProgress;
	
	public PlayMakerFSM challenge1Fsm;
	public PlayMakerFSM challenge2Fsm;
	public PlayMakerFSM challenge3Fsm;
	public PlayMakerFSM resultsScreenFSM;
	public PlayMakerFSM ScoreHUDFsm;
	public PlayMakerFSM starsFsm;

	public FEMissionAward awardPopUp;
	public FEMissionAward levelStarAwardPopUp;

	/// <summary>
	/// Index of the next replacement string. It rises only per awarded challenge, so if only slot 2
	/// completes it still gets replacement 0.
	/// </summary>
	int nextChallenge;
	TFChallengeMgr challengeMgr;

	ChallangeResultsState currentState = ChallangeResultsState.idle;

	/// <summary>
	/// Live PlayMaker variables shared with the FSMs. The code sets isAnimating true to start an
	/// animation, then waits until it reads false again.
	/// </summary>
	HutongGames.PlayMaker.FsmBool missionsVisible;
	HutongGames.PlayMaker.FsmBool isChallenge1Animating;
	HutongGames.PlayMaker.FsmBool isChallenge2Animating;
	HutongGames.PlayMaker.FsmBool isChallenge3Animating;
	HutongGames.PlayMaker.FsmBool missionsComplete;

	/// <summary>
	/// numCompletedChallenges is the total at setup or at the last mission award.
	/// numCompletedChallengesNow adds this screen's completions, and ShowAward compares the two.
	/// </summary>
	int numCompletedChallenges;
	int numCompletedChallengesNow;
	/// <summary>
	/// State to resume when whichever pop-up is open calls back.
	/// </summary>
	ChallangeResultsState restoreStateAfterAward;
	/// <summary>
	/// When true, every slot is treated as completed.
	/// </summary>
	bool debugAwardAllChallenegs = false;

	/// <summary>
	/// waitForAwardPopUpComplete has no case in Update, so the machine sits still until a pop-up
	/// callback restores the saved state.
	/// </summary>
	enum ChallangeResultsState
	{
		idle,
		waitForStartupComplete,
		waitingForFirstChallengeAnim,
		waitingForSecondChallengeAnim,
		waitingForThirdChallengeAnim,
		waitingForLevelStarAward,
		waitForAwardPopUpComplete,
	}

	void
	Update()
	{
		switch(currentState)
		{
			// Idle both before SetChallengeStrings and after the flow ends.
			case ChallangeResultsState.idle:
				break;
			case ChallangeResultsState.waitForStartupComplete:
				// Waits for the score HUD FSM to report the missions as shown.
				if (missionsVisible.Value)
				{
					// A completed slot is marked awarded, its FSM gets the next replacement text,
					// and the completion counts toward the five-mission award.
					if (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.IsActiveChallengeCompleted(0) || debugAwardAllChallenegs)
					{
						UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.SetActiveChallengeAwarded(0);
						HutongGames.PlayMaker.FsmString newChallenge = challenge1Fsm.FsmVariables.GetFsmString("newChallenge");
						newChallenge.Value = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetActiveChallengeReplacementString(nextChallenge);
						nextChallenge++;
						
						numCompletedChallengesNow++;
						
						challenge1Fsm.SendEvent("GameMgrcompleteMission");
						isChallenge1Animating.Value = true;
					}
					else
					{
						// Cleared so the next state moves on at once when this slot has nothing to
						// animate.
						isChallenge1Animating.Value = false;
					}
					
					currentState = ChallangeResultsState.waitingForFirstChallengeAnim;
				}
				break;
			case ChallangeResultsState.waitingForFirstChallengeAnim:
				if (!isChallenge1Animating.Value)
				{
					// A pop-up here switches to waiting, and this case runs again after it closes.
					// ShowAward then returns false because the counts were synced, so the flow
					// continues.
					if (!ShowAward())
					{
						if (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.IsActiveChallengeCompleted(1) || debugAwardAllChallenegs)
						{
							UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.SetActiveChallengeAwarded(1);
							HutongGames.PlayMaker.FsmString newChallenge = challenge2Fsm.FsmVariables.GetFsmString("newChallenge");
							newChallenge.Value = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetActiveChallengeReplacementString(nextChallenge);
							nextChallenge++;
							
							numCompletedChallengesNow++;
							
							challenge2Fsm.SendEvent("GameMgrcompleteMission");
							isChallenge2Animating.Value = true;
						}
						else
						{
							isChallenge2Animating.Value = false;
						}
						currentState = ChallangeResultsState.waitingForSecondChallengeAnim;
					}
				}
				break;
			case ChallangeResultsState.waitingForSecondChallengeAnim:
				if (!isChallenge2Animating.Value)
				{
					if (!ShowAward())
					{
						if (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.IsActiveChallengeCompleted(2) || debugAwardAllChallenegs)
						{
							UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.SetActiveChallengeAwarded(2);
							HutongGames.PlayMaker.FsmString newChallenge = challenge3Fsm.FsmVariables.GetFsmString("newChallenge");
							newChallenge.Value = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetActiveChallengeReplacementString(nextChallenge);
							nextChallenge++;
							
							numCompletedChallengesNow++;
							
							challenge3Fsm.SendEvent("GameMgrcompleteMission");
							isChallenge3Animating.Value = true;
						}
						else
						{
							isChallenge3Animating.Value = false;
						}
						currentState = ChallangeResultsState.waitingForThirdChallengeAnim;
					}
				}
				break;
			case ChallangeResultsState.waitingForThirdChallengeAnim:
				// After each pop-up closes, this chain is re-entered from the top. ShowAward and
				// ShowLevelStarAward return false the second time because their stored counts were
				// updated.
				if (!isChallenge3Animating.Value)
				{
					if (!ShowAward())
					{
						if (!ShowLevelStarAward())
						{
							if (!ShowChallengesAward())
							{
								if (!ShowXPAward())
								{
									// Adverts and interaction come only once no pop-up remains.
									if (UtilsMonoSceneSingleton<FEResultsScreen>.Instance.GetFailedThisJump())
									{
										FEInfoBar.ConsiderFailJumpAdvert();
									}

									UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderIAPAdvert(false, "In");

									UtilsMonoSceneSingleton<FEResultsScreen>.Instance.CanInteract();
									currentState = ChallangeResultsState.idle;
									
									missionsComplete.Value = true;
								}
							}
						}
					}
				}
				break;
		}
	}
	
	bool ShowLevelStarAward()
	{
		TFLevelArea area = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArea(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentSeriesNum, UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea);
		
		// Star awards apply only to areas with at least five levels that are not freestyle.
		if (area.GetNumLevels() >= 5 && area.areaType != TFLevelManager.AreaType.freestyle)
		{
			int currentStars = area.GetMinNumLevelStars();
			string key = "PrevStars" + UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetGroupName(area.SeriesNum, area.areaType);
			int prevStars = TDPlayerPrefs.GetInt(key);
			
			// A stored count above the current one is lowered, so stars that are lost and regained
			// award again.
			if (prevStars > currentStars)
			{
				TDPlayerPrefs.SetInt(key, currentStars);
				prevStars = currentStars;
			}
			
			if (prevStars < currentStars && currentStars > 0)
			{
				TDPlayerPrefs.SetInt(key, currentStars);
				
				// Bit masks of stars: going from 1 to 3 gives 0b001 and 0b111, so 0b110 is
				// awarded, and 7 & ~prevStarMask is also 6.
				int prevStarMask = (1 << prevStars) - 1;
				int currentStarMask = (1 << currentStars) - 1;
				int awardStarMask = currentStarMask & ~prevStarMask;
				
				// Plural text when more than one star was gained; going from 1 to 3 reads
				// "CompleteStarsRewards".
				string rewardText = Language.Get("CompleteStarsReward" + (currentStars > prevStars + 1 ? "s" : string.Empty)); // pluralize reward text as needed, taking into account the unwritten rule of adding one to the star index since we're going from X->X+1.
				string message = string.Format(Language.Get("GroupCompleteStars" + currentStars), UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetGroupName(area.SeriesNum, area.areaType), rewardText);
				string messageExtra = string.Empty;
				
				// Only counts below 3 get the extra hint text.
				if (currentStars < 3)
				{
					messageExtra = Language.Get("GetMoreStars" + currentStars);
				}
				
				// State is saved before switching to waiting, so ShowLevelStarAwardComplete
				// returns to the third-challenge step.
				restoreStateAfterAward = currentState;
				currentState = ChallangeResultsState.waitForAwardPopUpComplete;
				
				levelStarAwardPopUp.Show(ShowLevelStarAwardComplete, 7 & ~prevStarMask, awardStarMask, message, messageExtra, 1, true );
				
				return true;
			}
		}
		return false;
	}
	
	void ShowLevelStarAwardComplete() 
	{
		currentState = restoreStateAfterAward;
	}
	
	bool ShowChallengesAward()
	{
		UnityEngine.Debug.Log("ShowChallengesAward");
		// An invalid score skips the dialog entirely.
		if (!UtilsMonoSceneSingleton<FEResultsScreen>.Instance.IsScoreValid())
		{
			return false;
		}

		TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		
		if (level.LevelArea != TFLevelManager.AreaType.freestyle)
		{
			System.Collections.Generic.List<DChallengeBase> challenges = null;
			DLeaderboard board = null;

			// Arena levels take challenges from the area's leaderboard, looked up with -1; other
			// areas use the level's own list.
			if (level.LevelArea == TFLevelManager.AreaType.arena)
			{
				string boardName = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLeaderboardID(level.LevelSeries, level.LevelArea, -1);
				board = DLeaderboard.GetLeaderboard(boardName);

				if (board != null)
				{
					challenges = board.challenges;
				}
			}
			else
			{
				challenges = level.challenges;
			}

			board = challenges == null ? DLeaderboard.GetLeaderboard("leaderboard1") : null; /* the fixed board only when neither the area board nor the level gave challenges */
			if(board != null)
			{
				challenges = board.challenges;
				UnityEngine.Debug.Log("leaderboard set");
			}


			UnityEngine.Debug.Log("Checking challenges " + (challenges == null ? 0 : challenges.Count));
			// A null list becomes an empty array, so the dialog always receives an array.
			DChallengeBase[] challengeArray = challenges == null ? new DChallengeBase[0] : challenges.ToArray();
			
			bool shown = UtilsMonoSceneSingleton<FEResultsScreen>.Instance.rechallengeDialog.Show(  ShowChallengesAwardComplete,
			                                                                                      challengeArray,
			                                                                                      UtilsMonoSceneSingleton<FEResultsScreen>.Instance.totalScore, 
			                                                                                      UtilsMonoSceneSingleton<TFLevelManager>.Instance.CreateScoreMetaData(),
			                                                                                      level);
			// Only a dialog that reports it was shown takes over the state; otherwise the chain
			// goes on to the XP award.
			if (shown)
			{
				restoreStateAfterAward = currentState;
				currentState = ChallangeResultsState.waitForAwardPopUpComplete;
			}
			
			return shown;
		}
		
		return false;
	}
	
	void ShowChallengesAwardComplete()
	{
		currentState = restoreStateAfterAward;
	}

	bool ShowXPAward() 
	{
		// When AwardXP returns false, nothing was shown and the flow ends.
		if (!UtilsMonoSceneSingleton<FEResultsScreen>.Instance.AwardXP(ShowXPAwardComplete))
		{
			return false;
		}

		restoreStateAfterAward = currentState;
		currentState = ChallangeResultsState.waitForAwardPopUpComplete;

		return true;
		
	}
	
	void ShowXPAwardComplete() 
	{
		currentState = restoreStateAfterAward;
	}

	bool ShowAward()
	{
		// Equal counts mean no new completions since setup or since the last award.
		if (numCompletedChallengesNow == numCompletedChallenges)
		{
			return false;
		}
		
		// Fires only when the running total reaches a multiple of five; starting at 9, a total of
		// 10 shows the award and 11 does not.
		if (numCompletedChallengesNow % 5 != 0)
		{
			return false;
		}
		
		restoreStateAfterAward = currentState;
		currentState = ChallangeResultsState.waitForAwardPopUpComplete;
		
		awardPopUp.Show( ShowAwardComplete, 1, 1, Language.Get("MissionAward"), string.Empty, 5, true );	
		
		return true;
	}

	void ShowAwardComplete()
	{
		currentState = restoreStateAfterAward;
		// Syncing the counts stops the same award from showing again when the state is re-entered.
		numCompletedChallenges = numCompletedChallengesNow;
	}
	
	public void SetChallengeStrings()
	{
		// The count is for the current bike only.
		numCompletedChallenges = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetNumCompletedChallenges(false, UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id);
		// Stars lit toward the next five-mission award; for example, 12 completed lights 2.
		int missionStar = numCompletedChallenges % 5;
		numCompletedChallengesNow = numCompletedChallenges;

		HutongGames.PlayMaker.FsmInt currentStars = starsFsm.FsmVariables.GetFsmInt("currentStars");
		currentStars.Value = missionStar;
		
		missionsVisible = ScoreHUDFsm.FsmVariables.GetFsmBool("missionsVisible");
		isChallenge1Animating = challenge1Fsm.FsmVariables.GetFsmBool("isAnimating");
		isChallenge2Animating = challenge2Fsm.FsmVariables.GetFsmBool("isAnimating");
		isChallenge3Animating = challenge3Fsm.FsmVariables.GetFsmBool("isAnimating");
		missionsComplete = resultsScreenFSM.FsmVariables.GetFsmBool("missionsComplete");

		nextChallenge = 0;

		challenge1Text.Text = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetChallengeString(0);
		challenge2Text.Text = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetChallengeString(1);
		challenge3Text.Text = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetChallengeString(2);
		
		currentState = ChallangeResultsState.waitForStartupComplete;
		// Flags are reset so waiting starts from false; an FSM sets missionsVisible true later.
		missionsVisible.Value = false;
		missionsComplete.Value = false;
		
		SetChallengeBars();
	}

	void SetChallengeBars()
	{
		// Each bar is made active and filled from the out values, whether or not
		// GetChallengeProgress returns true.
		for (int i = 0; i < missionsProgress.Length; i++)
		{
			float curProgress = 0f;
			float totalRequired = 0f;

			if (UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetChallengeProgress(i, out curProgress, out totalRequired))
			{
				missionsProgress[i].gameObject.SetActive(true);
				missionsProgress[i].Max = totalRequired;
				missionsProgress[i].CurrentValue = curProgress;
			}
			else
			{
				missionsProgress[i].gameObject.SetActive(true);
				missionsProgress[i].Max = totalRequired;
				missionsProgress[i].CurrentValue = curProgress;
			}
		}
	}
}
