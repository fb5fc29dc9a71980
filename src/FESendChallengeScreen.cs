using UnityEngine;

/// <summary>
/// The challenge screen, shown in the pop-up for one leaderboard: one line a player, best first.
/// By mode it lists the leaderboard (Leaderboard), the challenges other players set on it
/// (ReceivedChallenge), or the other players on it to challenge (SendChallenge, SendChallengeFB).
/// A tap closes it.
/// </summary>
public class FESendChallengeScreen : UtilsMonoSceneSingleton<FESendChallengeScreen>
{
	public enum Modes
	{
		Leaderboard,
		SendChallenge,
		SendChallengeFB,
		ReceivedChallenge
	}

	public CCText titleText;
	public CCText[] lines;
	public float popUpHeight = 1200.0f;

	int numLines;

	public void Open(DLeaderboard leaderboard, Modes mode)
	{
		titleText.Text = Language.Get("ChallengeScreen" + mode);
		numLines = 0;
		if (mode == Modes.ReceivedChallenge)
		{
			foreach (DChallengeBase challenge in leaderboard.challenges)
				AddLine(challenge.GetChallenger(), challenge.GetScore());
		}
		else
		{
			for (int i = leaderboard.entries.Count - 1; i >= 0; --i)
			{
				DLeaderboard.Entry entry = leaderboard.entries.Keys[i];
				if (!entry.hidden && (mode == Modes.Leaderboard || !entry.user.IsMainUser()))
					AddLine(entry.user, entry.Score);
			}
		}
		for (int i = numLines; i < lines.Length; ++i)
			lines[i].gameObject.SetActiveRecursively(false);
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(popUpHeight, gameObject);
	}

	void AddLine(User user, int score)
	{
		if (numLines < lines.Length)
		{
			lines[numLines].gameObject.SetActiveRecursively(true);
			lines[numLines++].Text = user.name + "  " + score;
		}
	}

	void OnRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(null);
	}
}
