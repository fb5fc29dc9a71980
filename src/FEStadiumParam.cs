using UnityEngine;

/// <summary>
/// A setting of the stadium: how many objects of one kind it holds.
/// </summary>
public class FEStadiumParam : MonoBehaviour
{
	public enum Stats
	{
		Ramps,
		Obstacles,
		Bonuses,
		max
	}
}
