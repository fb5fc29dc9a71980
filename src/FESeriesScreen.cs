/*
 * Drives the series progress screen. On entering, it reads consecutive-mode progress and scores
 * from TFLevelManager, marks the level icons, places the current-level pointer and sets up the
 * leaderboard. If the last level's result has not been shown yet, it tweens that score into the
 * icon and total through TweenLastScore. When the tween ends, the pointer moves on or, past the
 * final level, the tour-complete popup appears. Retry charges coins through a static question flow
 * (ChargeToRetry, OnAnswer, OnFinaliseAnswer, then the stored callback), rewinds progress by one
 * level and opens power-up selection.
 */
using System;
using UnityEngine;


public class FESeriesScreen : MonoBehaviour
{
	#region Member Variables

	public GameObject	currentLevelPointer;
	public string		scoreFormat = "{0:0}";
	public CCText		totalScoreText;
	public CCText		debugText;
	public GameObject	retryButton;
	public CCText		retryCostText;
	public CCText		TitleText;

	public GoEaseType	scoreEaseType = GoEaseType.QuartInOut;
	public float		scoreEaseDuration = 3.0f;
	public GoEaseType	curLevelPointerEaseType = GoEaseType.QuartInOut;
	public float		curLevelPointerEaseDuration = 2.0f;
	public float		popUpSize = 930.0f;

	/// <summary>
	/// Total minus the score being animated, so the shown total climbs back to the stored total as
	/// lastScore tweens up: total 172000 with last score 144000 starts the display at 28000.
	/// </summary>
	private float		totalScoreLessLastScore;
	private float		lastScore;
	private float		totalScore;
	private float		visualTotalScore;

	public FESeriesScreenButtons[]	seriesButtons;
	public FESeriesScreenButtons	continueButton;
	
	private UtilsScene	scene;
	private Vector3		retryStartPos = new Vector3( 0.0f, 0.0f, 0.0f);

	public	FEBadge					challengesBadge;
	public FESeriesLeaderboard 		leaderboard;

	/// <summary>
	/// Static because the question callbacks are static: ChargeToRetry stores the cost here and
	/// OnAnswer reads it after the player answers.
	/// </summary>
	private static int			retryCharge = 0;
	public static float			retryPower = 1.8f;
	public static float			retryCost = 30.0f;

	#endregion

	#region Script Variables
	private UIUser		user;
	private int			restoreUserMask;
	public	GoTweenConfig	tweenConfig;
	public	AbstractGoTween	tween;

	/// <summary>
	/// Set by ChargeToRetry and invoked by OnFinaliseAnswer once the question has closed.
	/// </summary>
	private static DoRetryCallback	doRetryCallback;


	/// <summary>
	/// Writes to the UI and the leaderboard only while the scene is not recursively disabled; a
	/// total of zero or below hides the total text.
	/// </summary>
	private	float		VisualTotalScore
	{
		set
		{
			visualTotalScore = value;

			if ( !scene.IsRecursiveyDisabled )
			{
				if ( totalScoreText )
				{
					totalScoreText.gameObject.SetActiveRecursively(visualTotalScore > 0.0f);
					totalScoreText.Text = String.Format(scoreFormat, visualTotalScore);
				}
				
				if ( leaderboard )
				{
					leaderboard.SetOurScore( visualTotalScore );
				}
			}
		}
	}
	
	/// <summary>
	/// Animated by name through Go's floatProp("TweenLastScore"), so renaming it breaks both the
	/// score tween and the retry rewind. Each step writes the rounded score to prevIcon and the sum
	/// with totalScoreLessLastScore to the shown total.
	/// </summary>
	public	float		TweenLastScore
	{
		get { return lastScore; }
		set
		{
			lastScore = value;
			
			if ( !scene.IsRecursiveyDisabled )
			{
				if ( prevIcon )
					prevIcon.SetScore( Mathf.RoundToInt( lastScore ) );
				
				VisualTotalScore = totalScoreLessLastScore + lastScore;
			}
		}
	}

	#endregion

	
	#region Start & Update
	
	public void	Update()
	{
	}
	
	/// <summary>
	/// The retry button's start position is captured so DoRetry can slide it away and
	/// LevelScoreTweenComplete can put it back.
	/// </summary>
	void	Awake()
	{
		scene = GetComponent<UtilsScene>();
		retryStartPos = retryButton.transform.localPosition;
	}
	
	void	Start()
	{
		// When this scene was not loaded through UtilsLoadScene, it waits for everything to load
		// and then sets up a series state itself.
		if ( !UtilsLoadScene.LoadedByUtilsLoadScene(name) )
			UtilsScene.CallWhenLoaded( ( new string[] { "ALLLOADED" } ), EnterScreenFromEditor, null );
	}
	
	private void		EnterScreenFromEditor( System.Object userData )
	{
		
		// Sets series 1 scores for levels 1–4 and progress 5, marked as not yet shown, before
		// navigating, so entering the screen plays the last-score animation.
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.StartConsecutiveMode( 1, TFLevelManager.AreaType.freestyle );
		
		//preset for test
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(1), 20000);
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(2), 4000);
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(3), 4000);
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(4), 144000);
		TFLevelManager.SetConsecutiveModeProgress(5);
		TFLevelManager.SetShownConsecutiveModeProgress(false);
		
		
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo( "LevelSelectHUD3" );
	}
	
	#endregion
	
	#region Retry Logic
	
	private static string GetCoinText( int coins )
	{
		return SpecialChars.CoinSoup() + SpecialChars.MakeYellow( coins.ToString() );
	}

	/// <summary>
	/// Retries are free at progress 2 or below. Beyond that the cost is retryCost ×
	/// retryPower^(progress − 3 + retries so far), truncated to int. Progress 3 with no retries
	/// costs 30; progress 4 with one retry costs 1.8² × 30 = 97.2, so 97. A level in play counts
	/// one extra progress step.
	/// </summary>
	private static int		CurrentRetryCost( bool curentlyPlayingLevel )
	{
		int currentProgress = TFLevelManager.GetConsecutiveModeProgress() + ( curentlyPlayingLevel ? 1 : 0 );

		if ( currentProgress > 2 ) 
			return (int)( Mathf.Pow( retryPower, currentProgress - 3 + TFLevelManager.GetConsecutiveModeNumRetries() ) * retryCost );

		return 0;
	}
	#endregion
	

	void OnEnter()
	{
		if ( UtilsMonoSceneSingleton<TFSoundMgr>.Exists() )
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopInGameSounds();
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera( UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<Camera>() );
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic( "MainTheme", false );
		}

		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
		
		// The localized title is a format string that receives the current series number.
		TitleText.Text = String.Format( Language.Get("SeriesTitle"), UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentSeriesNum );
		
		FECommonBackground.Show();
	
		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		// Consecutive mode is started for the current series before any progress is read below.
		levelManager.StartConsecutiveMode( levelManager.CurrentSeriesNum, TFLevelManager.AreaType.freestyle );
		
		int progress = TFLevelManager.GetConsecutiveModeProgress();
			
		UtilsMultiTransform.BroadcastMoveTo( "NotFirstTime", false );
		// Retry is offered only when progress is past 1 and equals the highest progress reached,
		// that is, when the player has not already stepped back. The cost text is hidden when the
		// retry is free.
		if ( progress > 1 && TFLevelManager.GetConsecutiveModeProgressMax() == progress ) 
		{
			retryButton.SetActiveRecursively( true );
			retryStartPos = retryButton.transform.localPosition;
			
			int cost = CurrentRetryCost( false );
			
			retryCostText.Text = GetCoinText( cost );

			retryCostText.gameObject.SetActiveRecursively( cost > 0 ); 
		}
		else
		{
			retryButton.SetActiveRecursively( false );
		}
		
		prevLevelPos = Vector3.zero;

		if ( currentLevelPointer )
		{
			prevIcon = null;
			
			int currentLevel = TFLevelManager.GetConsecutiveModeProgress();

			// Every FESeriesLevelIcon in the scene is visited. Levels before the current one show
			// their stored score, and the rest get -1, which hides the score.
			UnityEngine.Object[] objs = FindSceneObjectsOfType(typeof(FESeriesLevelIcon));	

			// This is clamped to 1, so at progress 1 the previous and current level are the same
			// icon.
			int prevLevel = Math.Max(1, currentLevel-1);
			
			prevLevelPos = curLevelPos = currentLevelPointer.transform.localPosition;
			
			foreach ( UnityEngine.Object obj in objs )
			{
				FESeriesLevelIcon	levelIcon = obj as FESeriesLevelIcon;
				if ( levelIcon.level < currentLevel )
					levelIcon.SetScore( Mathf.RoundToInt( levelManager.GetConsecutiveScore( levelIcon.level ) ) );
				else
					levelIcon.SetScore( -1 );
				
				if ( levelIcon.level == prevLevel )
				{
					prevIcon = levelIcon;
					prevLevelPos = levelIcon.transform.localPosition;
				}
				
				if ( levelIcon.level == currentLevel )
				{
					curLevelPos = levelIcon.transform.localPosition;
				}
			}
			
			// If the result is still unshown, the pointer starts at the previous level so that
			// LevelScoreTweenComplete can animate it to the current one.
			if ( !TFLevelManager.GetShownConsecutiveModeProgress() )
			{
				currentLevelPointer.transform.localPosition = prevLevelPos;
			}
			else
			{
				currentLevelPointer.transform.localPosition = curLevelPos;
			}
		}

		float tweenScore = 0.0f;

		// Only an unshown result is animated; it is the score of the last finished level (progress
		// − 1). Otherwise tweenScore stays 0 and the full total is shown at once.
		if ( !TFLevelManager.GetShownConsecutiveModeProgress() )
			tweenScore = levelManager.GetConsecutiveScore(progress-1);

		totalScore = levelManager.GetConsecutiveTotalScore();

		totalScoreLessLastScore = totalScore - tweenScore;
			
		if ( leaderboard )
		{
			
			// The leaderboard starts from the score without the last level. The avatar then uses
			// the server's score for us if that is higher.
			leaderboard.Setup(levelManager.CurrentSeriesNum, 
			                  levelManager.CurrentArea, 
			                  Mathf.RoundToInt(totalScoreLessLastScore));
			
			leaderboard.AddAvatars();
			
			leaderboard.ourAvatarScore = totalScoreLessLastScore;
			
			int serverscore = leaderboard.leaderboard.GetOurScore();
			if (serverscore > leaderboard.ourAvatarScore)
				leaderboard.ourAvatarScore = serverscore;			
		
		}
		
		VisualTotalScore = totalScoreLessLastScore;
		
		int shownProgress = Math.Min( 0, progress - ( TFLevelManager.GetShownConsecutiveModeProgress() ? 0 : 1 ) );
		
		if ( shownProgress >= 5 )
		{
			currentLevelPointer.transform.localScale = new Vector3( 0, 0, 0 );
		}
		else
		{
			currentLevelPointer.transform.localScale = new Vector3( 1, 1, 1 );
		}
		
		// At progress 1 no level has been finished, so nothing is animated. Resetting
		// TweenLastScore to 0 first makes the icon and total start from the reduced values.
		if ( !TFLevelManager.GetShownConsecutiveModeProgress() && progress > 1 )
		{
			TweenLastScore = 0.0f;
			
			float scoreDist = tweenScore - TweenLastScore;
			float scoreTime = ( scoreEaseDuration * scoreDist / 10000.0f );
			
			scoreTime = Mathf.Max( scoreTime, 10.0f );
			
			// Any running score tween is destroyed so that two tweens never write TweenLastScore
			// at once.
			if (tween != null)
				tween.destroy();
			
			// The score counts up over scoreEaseDuration, and the count sound loops for the same
			// time. Completion hands off to LevelScoreTweenComplete.
			tween = Go.to(this, scoreEaseDuration, new GoTweenConfig()
	          .floatProp("TweenLastScore", tweenScore)
	          .onComplete( LevelScoreTweenComplete )
	          .setEaseType( scoreEaseType ) );
			
			if (scoreEaseDuration > 0.0f)
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFEScoreLoop( "ScoreCount", scoreEaseDuration );
			
			
		}
		
		// Each series button re-evaluates its visibility for the progress read above.
		foreach( FESeriesScreenButtons button in seriesButtons)
			button.OnEnter();
		
		
		//if you have already completed all levels
		if (progress > TFLevelManager.numLevelsPlayedInConsecutiveGameMode) {
			currentLevelPointer.transform.localScale = new Vector3( 0, 0, 0 );
			
			// When the last history move had a positive direction and the result is unshown,
			// buttons and retry stay hidden until LevelScoreTweenComplete shows the popup and
			// restores them.
			if ( UtilsMonoSingleton<UtilsHistory>.Instance.LastMoveDirection > 0 && !TFLevelManager.GetShownConsecutiveModeProgress() )
			{
				foreach( FESeriesScreenButtons btn in seriesButtons )
					btn.gameObject.SetActive( false );

				retryButton.SetActiveRecursively( false );
			}
		}
		else
		{
			currentLevelPointer.transform.localScale = new Vector3( 1, 1, 1 );
		}

		// OnLeave removes this handler; entering without leaving in between would add it twice.
		DChallengeBase.challengesChanged += UpdateNumChallenges;
		UpdateNumChallenges();
	}

	public void UpdateNumChallenges()
	{
		challengesBadge.Number = leaderboard.leaderboard.GetBadgeValue();
	}
	
	/// <summary>
	/// The cost is fixed when asked and kept in retryCharge. The question text is "Retry" plus the
	/// retry count + 1, capped at 5, or "Retry0" when free: after two paid retries the key is
	/// "Retry3". A negative charge skips the question and is treated as an OK answer.
	/// </summary>
	public static void ChargeToRetry( DoRetryCallback callback, bool curentlyPlayingLevel )
	{
		doRetryCallback = callback;
		
		retryCharge = CurrentRetryCost( curentlyPlayingLevel );
		
		if ( retryCharge >= 0 )
		{
			int questionNo = Math.Min( 5, TFLevelManager.GetConsecutiveModeNumRetries()+1 );
			
			if ( retryCharge == 0 )
				questionNo = 0;
			
			string	coinText = GetCoinText(retryCharge);
			
			string	question = String.Format( Language.Get( "Retry"+questionNo ), coinText );
			
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask( question, Language.Get( "Back" ), Language.Get( "Retry" ), OnAnswer, null, false, FEQuestion.Characters.Bouncer );
		}
		else
		{
			OnAnswer(2, null);
		}
	}
	
	public delegate void DoRetryCallback( bool doRetry );

	void OnRetry( UIUser user )
	{
		this.user = user;
		
		ChargeToRetry( DoRetry, false );
	}
	
	/// <summary>
	/// For answer 2, the charge is spent first. Only a retry that cost coins raises the retry
	/// count, which makes the next one dearer. The question is closed in this branch only after
	/// SpendCoins succeeds.
	/// </summary>
	static void	OnAnswer( int answer, System.Object userData )
	{
		if ( answer == 2 )
		{ // OK
			
			int cost = retryCharge;
			
			if ( UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford( cost, string.Empty ) )
			if ( UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins( cost ) )
			{
				if ( cost > 0 )
					TFLevelManager.SetConsecutiveModeNumRetries(TFLevelManager.GetConsecutiveModeNumRetries()+1);
				
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Close( OnFinaliseAnswer, null );
			}
		}
		else
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Close( OnFinaliseAnswer, null );
		}
		
	}
	
	/// <summary>
	/// Close passes the answer on, so answer 2 confirms the retry and any other answer declines it.
	/// </summary>
	static void OnFinaliseAnswer( int answer, System.Object userdata )
	{
		if ( answer == 2 )
			doRetryCallback( true );
		else
			doRetryCallback( false );
	}
	
	
	FESeriesLevelIcon	prevIcon;
	Vector3				curLevelPos;

	/// <summary>
	/// Rewinds the last result. The pointer scales back up and moves to the previous level, and the
	/// score tweens down to 0. Progress drops by one and is marked as shown, and consecutive mode
	/// restarts. The retry button then slides 256 units below its start.
	/// </summary>
	void	DoRetry( bool doRetry )
	{
		if ( !doRetry )
			return;

		Go.to( currentLevelPointer.transform, 0.25f, new GoTweenConfig()
		     .scale(Vector3.one)
		     .setEaseType( curLevelPointerEaseType ) );
		Go.to(currentLevelPointer.transform, 1.0f, new GoTweenConfig()
		     .localPosition(prevLevelPos)
		     .setEaseType(curLevelPointerEaseType) );
		
		if (tween != null)
			tween.destroy();
		
		tween = Go.to(this, 1.0f, new GoTweenConfig()
            .floatProp("TweenLastScore",0.0f)
            .onComplete( RetryRewindAnimDone )
            .setEaseType(scoreEaseType) );
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
		
		TFLevelManager.SetShownConsecutiveModeProgress( true );
		TFLevelManager.SetConsecutiveModeProgress( TFLevelManager.GetConsecutiveModeProgress()-1 );

		UtilsMonoSceneSingleton<TFLevelManager>.Instance.StartConsecutiveMode( UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentSeriesNum, TFLevelManager.AreaType.freestyle );

		Vector3 newPos							= retryStartPos;
		newPos.y -= 256.0f;
		
		Go.to(retryButton.transform, 0.5f, new GoTweenConfig()
            .localPosition(newPos)
            .setEaseType(GoEaseType.QuartInOut));
		
		// Input for the user who pressed retry (stored by OnRetry) is blocked by clearing the
		// layer mask until RetryRewindAnimDone restores it.
		restoreUserMask		= user.layerMask;
		user.layerMask		= 0;
	}

	void	RetryRewindAnimDone( AbstractGoTween tween )
	{
		// This restores the input mask taken in DoRetry and clears the tween so OnLeave does not
		// complete it again.
		user.layerMask 		= restoreUserMask;
		this.tween			= null;
		
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo( "PowerUpSelect", 0.0f, 0.5f );
	}

	void OnLeave()
	{
		DChallengeBase.challengesChanged -= UpdateNumChallenges;

		// Marking progress as shown keeps the next entry from replaying the score animation.
		TFLevelManager.SetShownConsecutiveModeProgress( true );
		
		if (tween != null)
		{
			// At the last level, completing the score tween submits the score in
			// LevelScoreTweenComplete.
			tween.complete();
		}
	}
	
	void	SubmitScore()
	{
		// The leaderboard's current score is rounded and sent with metadata built by
		// TFLevelManager.
		if (leaderboard.leaderboard != null)
		{
			Debug.Log("Post score " + leaderboard.OurCurrentScore + " to leaderboard");
			leaderboard.leaderboard.SubmitScore(Mathf.RoundToInt(leaderboard.OurCurrentScore), UtilsMonoSceneSingleton<TFLevelManager>.Instance.CreateScoreMetaData());
		}
	}
	
	private Vector3		prevLevelPos = Vector3.zero;
	
	void	LevelScoreTweenComplete( AbstractGoTween tween )
	{
		// Past the final level, the pointer shrinks away. On a positive last history move, the
		// tour-complete popup opens and the buttons and retry button return to their start state.
		// Otherwise, the pointer moves on to the current level.
		if ( TFLevelManager.GetConsecutiveModeProgress() > TFLevelManager.numLevelsPlayedInConsecutiveGameMode )
		{
			Go.to( currentLevelPointer.transform, curLevelPointerEaseDuration/2.0f, new GoTweenConfig()
      				.scale(Vector3.zero)
      				.setEaseType(curLevelPointerEaseType) );
			
			if ( UtilsMonoSingleton<UtilsHistory>.Instance.LastMoveDirection > 0 )
			{
				tourCompletePopUp.Show( (int) totalScore, this );
				
				foreach ( FESeriesScreenButtons btn in seriesButtons )
					btn.OnEnter();

				retryButton.SetActiveRecursively( true );
				retryButton.transform.localPosition = retryStartPos;
			}
		}	
		else
		{
			Go.to(currentLevelPointer.transform, curLevelPointerEaseDuration, new GoTweenConfig()
	          .localPosition(curLevelPos)
	          .setEaseType(curLevelPointerEaseType) );
		}

		// The score is submitted only when progress equals the level count exactly, not when it is
		// past it.
		if (TFLevelManager.GetConsecutiveModeProgress() == TFLevelManager.numLevelsPlayedInConsecutiveGameMode)
		{
			SubmitScore();
		}
		
		// Clearing the tween keeps OnLeave from completing it a second time.
		this.tween = null;
	}

	public FETourCompleted		tourCompletePopUp;

	void	PostTestScores( int start, int end, int numFriends, int offset )
	{
	}
	
	
	public void OnChallengeGC( UIUser user )
	{
		DGameCenter.Challenge(leaderboard.leaderboard);
	}
	
	public void OnChallengeFB( UIUser user )
	{
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open( leaderboard.leaderboard, FESendChallengeScreen.Modes.SendChallengeFB);
	}
	
	public void OnChalleneg()
	{
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open( leaderboard.leaderboard, FESendChallengeScreen.Modes.SendChallengeFB);		
	}

	public void OnListChallenges( UIUser user )
	{
		// At or past the last level the screen opens to send a challenge; before that it lists
		// received ones.
		if ( TFLevelManager.GetConsecutiveModeProgress() >= TFLevelManager.numLevelsPlayedInConsecutiveGameMode )
			UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open( leaderboard.leaderboard, FESendChallengeScreen.Modes.SendChallenge);
		else
			UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open( leaderboard.leaderboard, FESendChallengeScreen.Modes.ReceivedChallenge);
	}

}
