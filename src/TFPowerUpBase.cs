using UnityEngine;

/// <summary>
/// A power-up the rider can take into a run. The types before max are the real ones.
/// </summary>
public class TFPowerUpBase : MonoBehaviour
{
	public enum powerUpType
	{
		slow,
		magnet,
		boost,
		defense,
		max
	}
}
