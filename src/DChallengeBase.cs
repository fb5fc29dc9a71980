using System.Collections.Generic;

/// <summary>
/// A challenge from another player: beat their score to win the reward coins. It sits in the list
/// of a leaderboard or a level until it is removed.
/// </summary>
public class DChallengeBase
{
	// Raised whenever a challenge is added or removed.
	public static System.Action challengesChanged = null;

	protected List<DChallengeBase> list;
	protected User challenger;
	protected int score;
	protected int rewardCoins;
	protected bool rewarded = false;

	public DChallengeBase(List<DChallengeBase> list, User challenger, int score, int rewardCoins)
	{
		this.list = list;
		this.challenger = challenger;
		this.score = score;
		this.rewardCoins = rewardCoins;
		list.Add(this);
		Changed();
	}

	static void Changed()
	{
		if (challengesChanged != null)
		{
			challengesChanged();
		}
	}

	public int GetScore()
	{
		return score;
	}

	public User GetChallenger()
	{
		return challenger;
	}

	/// <summary>
	/// Nothing once the reward has been paid.
	/// </summary>
	public int GetRewardCoins()
	{
		return rewarded ? 0 : rewardCoins;
	}

	/// <summary>
	/// A score above the challenge's beats it and becomes the challenge's score.
	/// </summary>
	public virtual bool ConsiderNewScore(int ourScore, ulong metaData)
	{
		if (ourScore <= score)
		{
			return false;
		}
		score = ourScore;
		return true;
	}

	public void MarkAsRewarded()
	{
		rewarded = true;
	}

	public virtual void Remove()
	{
		list.Remove(this);
		Changed();
	}
}
