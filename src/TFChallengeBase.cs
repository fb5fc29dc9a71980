using UnityEngine;

/// <summary>
/// A mission the player can complete with each bike. A subclass listens for its event and calls
/// ChallengeCompleted; once awarded for the current bike (TFChallengeMgr keeps that in saved
/// preferences) it stays completed.
/// </summary>
public abstract class TFChallengeBase : MonoBehaviour
{
	public bool challengeCompleted = false;

	/// <summary>
	/// Reads whether the current bike has already been awarded this challenge.
	/// </summary>
	protected void GetChallengeInfo()
	{
		challengeCompleted = TFChallengeMgr.Exists() && TFChallengeMgr.Instance.IsChallengeAwarded(this);
	}

	protected void ChallengeCompleted()
	{
		challengeCompleted = true;
	}

	/// <summary>
	/// A restarted level drops what this run completed, but not an earlier award.
	/// </summary>
	protected void ResetLevelChallenge()
	{
		GetChallengeInfo();
	}

	public virtual string GetString()
	{
		return string.Empty;
	}

	/// <summary>
	/// Returns true when the challenge counts towards a total (amount of total).
	/// </summary>
	public virtual bool GetProgress(out float amount, out float total)
	{
		amount = 0;
		total = 0;
		return false;
	}
}
