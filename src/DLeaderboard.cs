using System.Collections.Generic;

/// <summary>
/// A leaderboard by id, with its entries sorted by score, lowest first, and the challenges other
/// players set on it. Our best score is kept in saved preferences.
/// </summary>
public class DLeaderboard
{
	public delegate void ScoresUpdated(DLeaderboard leaderboard);

	public class Entry : System.IComparable<Entry>
	{
		public User user;
		public int Score;
		public bool hidden = false;
		// Orders equal scores by arrival, so that no two entries compare equal.
		private int order = ++numEntries;

		public int CompareTo(Entry other)
		{
			return Score != other.Score ? Score.CompareTo(other.Score) : order.CompareTo(other.order);
		}
	}

	private static Dictionary<string, DLeaderboard> leaderboards = new Dictionary<string, DLeaderboard>();
	private static int numEntries = 0;

	public string ID;
	public SortedList<Entry, Entry> entries = new SortedList<Entry, Entry>();
	public List<DChallengeBase> challenges = new List<DChallengeBase>();
	public ScoresUpdated scoresUpdatedEvent = null;

	/// <summary>
	/// Made on first use, so never null.
	/// </summary>
	public static DLeaderboard GetLeaderboard(string id)
	{
		DLeaderboard leaderboard;
		if (!leaderboards.TryGetValue(id, out leaderboard))
		{
			leaderboard = new DLeaderboard();
			leaderboard.ID = id;
			leaderboards[id] = leaderboard;
			int saved = TDPlayerPrefs.GetInt(leaderboard.GetScoreKey(), 0);
			if (saved > 0)
			{
				leaderboard.AddOurEntry(saved);
			}
		}
		return leaderboard;
	}

	string GetScoreKey()
	{
		return "Leaderboard_" + ID;
	}

	void AddOurEntry(int score)
	{
		Entry entry = new Entry();
		entry.user = User.MainUser;
		entry.Score = score;
		entries.Add(entry, entry);
	}

	/// <summary>
	/// Our index in entries, or -1 when we have no entry.
	/// </summary>
	public int GetOurPosition()
	{
		for (int i = 0; i < entries.Count; i++)
		{
			if (entries.Keys[i].user.IsMainUser())
			{
				return i;
			}
		}
		return -1;
	}

	public int GetOurScore()
	{
		int position = GetOurPosition();
		return position >= 0 ? entries.Keys[position].Score : 0;
	}

	/// <summary>
	/// The number of open challenges.
	/// </summary>
	public int GetBadgeValue()
	{
		return challenges.Count;
	}

	/// <summary>
	/// Only a better score than ours replaces our entry.
	/// </summary>
	public void SubmitScore(int score, ulong metaData)
	{
		int position = GetOurPosition();
		if (position >= 0)
		{
			if (score <= entries.Keys[position].Score)
			{
				return;
			}
			entries.RemoveAt(position);
		}
		AddOurEntry(score);
		TDPlayerPrefs.SetInt(GetScoreKey(), score);
	}
}
