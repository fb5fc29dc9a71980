using UnityEngine;

/// <summary>
/// The series leaderboard drawn as a track: each player's avatar sits along it by score, the top
/// score at the far end. Our avatar stands at the better of our best and the score being counted.
/// A finger on the track zooms it around the touched point and shows the names.
/// </summary>
public class FESeriesLeaderboard : MonoBehaviour
{
	public DLeaderboard leaderboard;
	public float ourAvatarScore;

	public Transform track;
	public float trackLength = 10.0f;
	public float zoomScale = 2.0f;
	public FEAvatar ourAvatar;
	public FEAvatar[] avatars;

	float ourCurrentScore;
	DLeaderboard.Entry[] shown = new DLeaderboard.Entry[0];

	/// <summary>
	/// The score last shown: the total that the series screen submits.
	/// </summary>
	public float OurCurrentScore
	{
		get { return ourCurrentScore; }
	}

	public void Setup(int series, TFLevelManager.AreaType area, int score)
	{
		leaderboard = DLeaderboard.GetLeaderboard(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLeaderboardID(series, area, -1));
		ourCurrentScore = ourAvatarScore = score;
	}

	/// <summary>
	/// The other players' avatars, the best scores first; slots left over are hidden.
	/// </summary>
	public void AddAvatars()
	{
		System.Collections.Generic.List<DLeaderboard.Entry> entries = new System.Collections.Generic.List<DLeaderboard.Entry>();
		for (int i = leaderboard.entries.Count - 1; i >= 0 && entries.Count < avatars.Length; --i)
		{
			DLeaderboard.Entry entry = leaderboard.entries.Keys[i];
			if (!entry.hidden && !entry.user.IsMainUser())
				entries.Add(entry);
		}
		shown = entries.ToArray();
		for (int i = 0; i < avatars.Length; ++i)
		{
			avatars[i].gameObject.SetActiveRecursively(i < shown.Length);
			if (i < shown.Length)
			{
				avatars[i].User = shown[i].user;
				avatars[i].Score = shown[i].Score;
				avatars[i].ScoreVisible = true;
			}
		}
		ourAvatar.User = User.MainUser;
		ourAvatar.ScoreVisible = true;
		SetNameAlpha(0.0f);
		Place();
	}

	public void SetOurScore(float score)
	{
		ourCurrentScore = score;
		Place();
	}

	/// <summary>
	/// pos is relative to this object; the track grows around it, so that point stays put.
	/// </summary>
	public void Zoom(Vector3 pos)
	{
		pos.z = 0.0f;
		track.localScale = Vector3.one * zoomScale;
		track.localPosition = pos * (1.0f - zoomScale);
		SetNameAlpha(1.0f);
	}

	public void EndZoom()
	{
		track.localScale = Vector3.one;
		track.localPosition = Vector3.zero;
		SetNameAlpha(0.0f);
	}

	void SetNameAlpha(float alpha)
	{
		ourAvatar.NameAlpha = alpha;
		for (int i = 0; i < shown.Length; ++i)
			avatars[i].NameAlpha = alpha;
	}

	void Place()
	{
		float ourScore = Mathf.Max(ourAvatarScore, ourCurrentScore);
		float top = Mathf.Max(1.0f, ourScore);
		foreach (DLeaderboard.Entry entry in shown)
			top = Mathf.Max(top, entry.Score);
		for (int i = 0; i < shown.Length; ++i)
			avatars[i].transform.localPosition = new Vector3(trackLength * (shown[i].Score / top - 0.5f), 0.0f, 0.0f);
		ourAvatar.Score = Mathf.RoundToInt(ourScore);
		ourAvatar.transform.localPosition = new Vector3(trackLength * (ourScore / top - 0.5f), 0.0f, 0.0f);
	}
}
