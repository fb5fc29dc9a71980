using UnityEngine;

/// <summary>
/// The stadium: its settings are the current level's object counts, packed into a score's
/// metadata (bitsPerStat bits each, in Stats order).
/// </summary>
public class FELevelStadium : MonoBehaviour
{
	const int bitsPerStat = 4;

	// Another player's challenge to play in the stadium; null for the player's own settings.
	public static DChallengeBase PlayUserChallenge = null;

	public static int NumBits
	{
		get { return bitsPerStat * (int)FEStadiumParam.Stats.max; }
	}

	public static ulong PackedSettings
	{
		get
		{
			TFStadiumLevelDefinition stadium = TFLevelManager.Instance.CurrentLevel.GetComponent<TFStadiumLevelDefinition>();
			ulong settings = 0;
			for (int i = 0; stadium != null && i < (int)FEStadiumParam.Stats.max; i++)
			{
				settings |= (ulong)stadium.GetNumObjects((FEStadiumParam.Stats)i) << (i * bitsPerStat);
			}
			return settings;
		}
	}
}
