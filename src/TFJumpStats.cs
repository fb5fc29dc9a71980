using UnityEngine;

/// <summary>
/// The run's statistics: the distance the rider has come, and the elements a jump's score is made
/// of.
/// </summary>
public class TFJumpStats : UtilsMonoSceneSingleton<TFJumpStats>
{
	/// <summary>
	/// One line of a jump's score: a stunt's name and icon, its points and how many times they count.
	/// </summary>
	[System.Serializable]
	public class ScoreElement
	{
		public string name;
		public int baseScore;
		public int multiplier = 1;
		public TDBitmap bitmap;
		public Color colour = Color.white;
	}

	float startX;

	void Start()
	{
		startX = GetRiderX();
	}

	float GetRiderX()
	{
		return UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetSteveCenter().transform.position.x;
	}

	/// <summary>
	/// How far along x the rider's centre is from where it was when the run began.
	/// </summary>
	public float GetCurrentDistance()
	{
		return GetRiderX() - startX;
	}
}
