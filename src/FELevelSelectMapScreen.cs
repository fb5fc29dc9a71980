using UnityEngine;

/// <summary>
/// The level map screen. Each frame the level group panel and the shop button follow the map group
/// nearest the middle of the map; a tapped group is highlighted by centring the map on it zoomed in.
/// A level chosen on the map starts through the loading screen, a whole series through the series
/// screen.
/// </summary>
public class FELevelSelectMapScreen : UtilsMonoSceneSingleton<FELevelSelectMapScreen>
{
	public FEScrollMap scrollMap;
	public FEMapShopButton shopButton;
	public FEMapGroup stadium;

	private Object[] groups = new Object[0];

	public override void Init()
	{
		// The map groups fade their names by distance from the map camera.
		FEMapGroup.cameraTransform = scrollMap.transform;
	}

	/// <summary>
	/// Scores, stars and locks may have changed while away, so every group refreshes and plays any
	/// unlock due.
	/// </summary>
	void OnEnter()
	{
		groups = FindSceneObjectsOfType(typeof(FEMapGroup));
		foreach (FEMapGroup group in groups)
		{
			group.UpdateStatus(true);
		}
	}

	void Update()
	{
		FEMapGroup nearest = null;
		float nearestSqrDist = float.MaxValue;
		foreach (FEMapGroup group in groups)
		{
			Vector3 offset = scrollMap.Position - group.GetCenter();
			offset.z = 0f;
			if (offset.sqrMagnitude < nearestSqrDist)
			{
				nearestSqrDist = offset.sqrMagnitude;
				nearest = group;
			}
		}
		UtilsMonoSceneSingleton<FELevelGroup>.Instance.Show(nearest);
		shopButton.UpdateState(nearest);
	}

	public void Highlight(FEMapGroup group)
	{
		Vector3 center = group.GetCenter();
		center.z = scrollMap.Position.z;
		scrollMap.Position = center;
		scrollMap.ZoomIn();
	}

	/// <summary>
	/// A whole series goes to the series screen, which plays its levels in turn. A single level
	/// leaves any series run and loads.
	/// </summary>
	public void StartLevel(UIUser user, int series, TFLevelManager.AreaType area, int level, bool wholeSeries)
	{
		TFLevelManager levelMgr = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		levelMgr.SetCurrentLevel(series, area, level);
		if (wholeSeries)
		{
			UtilsHistory.Instance.GoTo("LevelSelectHUD3", 0f, 0.5f);
			return;
		}
		levelMgr.QuitConsecutiveMode();
		TFLevelManager.SetLevelInProgress(series, area, level);
		UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.Game;
		UtilsMonoSceneSingleton<FELoadingScreen>.Instance.EnsureVisible(0f, 0.5f);
	}

	public void OnGotoShop(UIUser user)
	{
		UtilsHistory.Instance.GoTo("Shop", 0f, 0.5f);
	}

	public static void GoToStadium()
	{
		Instance.Highlight(Instance.stadium);
	}
}
