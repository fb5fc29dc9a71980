using UnityEngine;

/// <summary>
/// A series (numbered from 1) on its own object under the level manager; its areas are the
/// objects below it.
/// </summary>
public class TFLevelSeries : MonoBehaviour
{
	public int seriesNum;

	private TFLevelArea[] areas;

	public void Init()
	{
		areas = GetComponentsInChildren<TFLevelArea>(true);
		foreach (TFLevelArea area in areas)
		{
			area.Init(seriesNum);
		}
	}

	/// <summary>
	/// Null when the series has no such area.
	/// </summary>
	public TFLevelArea GetArea(TFLevelManager.AreaType areaType)
	{
		foreach (TFLevelArea area in areas)
		{
			if (area.areaType == areaType)
			{
				return area;
			}
		}
		return null;
	}
}
