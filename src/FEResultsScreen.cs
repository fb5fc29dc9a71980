using UnityEngine;

/// <summary>
/// The results screen after a run. The run leaves its score and whether the jump failed here, and
/// counts the coins picked up on the way. On entering, the XP bar shows and the missions sequence
/// (TFResultsScreenChallenges) starts; the way on (buttons) opens once it is done.
/// </summary>
public class FEResultsScreen : UtilsMonoSceneSingleton<FEResultsScreen>
{
	public delegate void CoinsPickedUpChanged(int coins);

	// Raised with the run's count whenever a coin is picked up or the level is reset.
	public static CoinsPickedUpChanged coinsPickedUpChanged = null;

	public TFResultsScreenChallenges challenges;
	public FEMissionAward awardPopUp;
	public FERechallengeDialog rechallengeDialog;
	public GameObject buttons;
	// XP earned for each point of a valid score.
	public float xpPerPoint = 0.1f;

	[HideInInspector]
	public int totalScore;
	[HideInInspector]
	public bool failedThisJump;

	int coinsPickedUp;
	bool xpAwarded;

	public override void Init()
	{
		TFGameMgr.ResetLevelEvent += ResetCoins;
	}

	void OnDestroy()
	{
		TFGameMgr.ResetLevelEvent -= ResetCoins;
	}

	void OnEnter()
	{
		xpAwarded = false;
		buttons.SetActive(false);
		UtilsMonoSceneSingleton<FEXPBar>.Instance.SetVisible(true);
		challenges.SetChallengeStrings();
	}

	public bool IsScoreValid()
	{
		return !failedThisJump;
	}

	public bool GetFailedThisJump()
	{
		return failedThisJump;
	}

	/// <summary>
	/// The awards are done: the player may go on.
	/// </summary>
	public void CanInteract()
	{
		buttons.SetActive(true);
	}

	/// <summary>
	/// Gives the run's XP once per visit; true when it levels the player up, and onComplete is then
	/// called once the level-up is shown.
	/// </summary>
	public bool AwardXP(System.Action onComplete)
	{
		if (xpAwarded)
		{
			return false;
		}
		xpAwarded = true;
		return UtilsMonoSceneSingleton<FEXPBar>.Instance.AwardXP(IsScoreValid() ? totalScore * xpPerPoint : 0.0f, onComplete);
	}

	public FEMissionAward GetAwardPopUp()
	{
		return awardPopUp;
	}

	/// <summary>
	/// A coin picked up in the run is the player's.
	/// </summary>
	public void CoinPickedUp()
	{
		FEInfoBar.AwardCoins(1);
		SetCoinsPickedUp(coinsPickedUp + 1);
	}

	void ResetCoins()
	{
		SetCoinsPickedUp(0);
	}

	void SetCoinsPickedUp(int coins)
	{
		coinsPickedUp = coins;
		if (coinsPickedUpChanged != null)
		{
			coinsPickedUpChanged(coinsPickedUp);
		}
	}
}
