using UnityEngine;

/// <summary>
/// A button for one area of the series its page shows, labelled with the area's name. A release on
/// an unlocked area makes its first level current and goes to the area's screen.
/// </summary>
public class FEAreaButton : MonoBehaviour
{
	public TFLevelManager.AreaType area = TFLevelManager.AreaType.freestyle;
	public string gotoScene = "LevelSelectHUD3";
	public CCText nameText;

	int series;

	public void SetSeries(int series)
	{
		this.series = series;
		if (nameText)
			nameText.Text = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetGroupName(series, area);
	}

	void OnRelease(UIUser user)
	{
		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		if (!levelManager.IsLevelUnLocked(series, area, 1))
			return;
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
		levelManager.SetCurrentLevel(series, area, 1);
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo(gotoScene, 0.0f, 0.5f);
	}
}
