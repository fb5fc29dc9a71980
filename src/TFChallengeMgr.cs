using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The missions: the challenges the scene lists, in order. Each bike works through them on its
/// own; an award is kept per bike in saved preferences. Three are active at a time, the first ones
/// the current bike has not been awarded. They are chosen again when the bike changes or the level
/// restarts, so the slots stay put while the results screen awards them.
/// </summary>
public class TFChallengeMgr : UtilsMonoSceneSingleton<TFChallengeMgr>
{
	const int numActiveChallenges = 3;

	public TFChallengeBase[] challenges = new TFChallengeBase[0];

	private List<TFChallengeBase> activeChallenges = new List<TFChallengeBase>();

	public override void Init()
	{
		UpdateChallengeCompletedStates();
	}

	void OnEnable()
	{
		TFGameMgr.ResetLevelEvent += ChooseActiveChallenges;
	}

	void OnDisable()
	{
		TFGameMgr.ResetLevelEvent -= ChooseActiveChallenges;
	}

	/// <summary>
	/// For the current bike: every challenge shows whether it has been awarded, and the active ones
	/// are chosen again.
	/// </summary>
	public void UpdateChallengeCompletedStates()
	{
		foreach (TFChallengeBase challenge in challenges)
		{
			challenge.challengeCompleted = IsChallengeAwarded(challenge);
		}
		ChooseActiveChallenges();
	}

	void ChooseActiveChallenges()
	{
		activeChallenges.Clear();
		foreach (TFChallengeBase challenge in challenges)
		{
			if (activeChallenges.Count < numActiveChallenges && !IsChallengeAwarded(challenge))
			{
				activeChallenges.Add(challenge);
			}
		}
	}

	int CurrentBikeID()
	{
		TFBikeDefinition bike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
		return bike != null ? bike.id : -1;
	}

	string GetAwardedKey(int bikeID, int index)
	{
		return "Challenge_B" + bikeID + "C" + index;
	}

	bool IsAwarded(int bikeID, int index)
	{
		return index >= 0 && TDPlayerPrefs.GetInt(GetAwardedKey(bikeID, index), 0) != 0;
	}

	public bool IsChallengeAwarded(TFChallengeBase challenge)
	{
		return IsAwarded(CurrentBikeID(), System.Array.IndexOf(challenges, challenge));
	}

	public int GetNumChallenges()
	{
		return challenges.Length;
	}

	/// <summary>
	/// The challenges awarded to the bike; includeUnawarded adds the active ones completed on this
	/// run and not yet awarded.
	/// </summary>
	public int GetNumCompletedChallenges(bool includeUnawarded, int bikeID)
	{
		int numCompleted = 0;
		for (int i = 0; i < challenges.Length; i++)
		{
			if (IsAwarded(bikeID, i) || (includeUnawarded && activeChallenges.Contains(challenges[i]) && challenges[i].challengeCompleted))
			{
				numCompleted++;
			}
		}
		return numCompleted;
	}

	TFChallengeBase GetActiveChallenge(int slot)
	{
		return slot < activeChallenges.Count ? activeChallenges[slot] : null;
	}

	/// <summary>
	/// Empty when every challenge has been awarded.
	/// </summary>
	public string GetChallengeString(int slot)
	{
		TFChallengeBase challenge = GetActiveChallenge(slot);
		return challenge != null ? challenge.GetString() : string.Empty;
	}

	public bool GetChallengeProgress(int slot, out float amount, out float total)
	{
		amount = 0;
		total = 0;
		TFChallengeBase challenge = GetActiveChallenge(slot);
		return challenge != null && challenge.GetProgress(out amount, out total);
	}

	public bool IsActiveChallengeCompleted(int slot)
	{
		TFChallengeBase challenge = GetActiveChallenge(slot);
		return challenge != null && challenge.challengeCompleted;
	}

	public void SetActiveChallengeAwarded(int slot)
	{
		TDPlayerPrefs.SetInt(GetAwardedKey(CurrentBikeID(), System.Array.IndexOf(challenges, activeChallenges[slot])), 1);
	}

	/// <summary>
	/// The text of the challenge that takes the place of the replacement-th awarded one: the ones
	/// after the active ones that are not awarded, in order. Empty when there are no more.
	/// </summary>
	public string GetActiveChallengeReplacementString(int replacement)
	{
		foreach (TFChallengeBase challenge in challenges)
		{
			if (!activeChallenges.Contains(challenge) && !IsChallengeAwarded(challenge) && replacement-- == 0)
			{
				return challenge.GetString();
			}
		}
		return string.Empty;
	}
}
