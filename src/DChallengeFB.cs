using System.Collections.Generic;

/// <summary>
/// A challenge from a Facebook friend.
/// </summary>
public class DChallengeFB : DChallengeBase
{
	public DChallengeFB(List<DChallengeBase> list, FBUserBasic challenger, int score, int rewardCoins) : base(list, challenger, score, rewardCoins)
	{
	}
}
