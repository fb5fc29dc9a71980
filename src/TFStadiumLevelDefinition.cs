using UnityEngine;

/// <summary>
/// On the stadium level: how many objects of each kind it is set up with.
/// </summary>
public class TFStadiumLevelDefinition : MonoBehaviour
{
	public int[] numObjects = new int[(int)FEStadiumParam.Stats.max];

	public int GetNumObjects(FEStadiumParam.Stats stat)
	{
		return numObjects[(int)stat];
	}
}
