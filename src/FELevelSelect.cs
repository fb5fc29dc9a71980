/// <summary>
/// Entry point of the level-select screen. It restores the saved series and area, points the level
/// manager at the next level in that area and refreshes the summary.
/// </summary>
public class FELevelSelect : UnityEngine.MonoBehaviour
{
    public FELevelSummary levelSummary;
    private int series = 1;
    private TFLevelManager.AreaType selectedArea = TFLevelManager.AreaType.freestyle;
    private void Awake()
    {
        // When the scene was opened directly rather than through UtilsLoadScene, it waits for both
        // scenes and then runs OnEnter itself.
        if (!UtilsLoadScene.LoadedByUtilsLoadScene(base.name))
        {
            UtilsScene.CallWhenLoaded(new string[]
			{
				"LevelDefinitions",
				"CommonBackground"
			}, 
            new UtilsScene.SceneLoaded(this.EnterScreenFromEditor), 
            null);
        }
    }
    
    private void EnterScreenFromEditor(object userData)
    {
        this.OnEnter();
    }

    private void OnEnter()
    {
        UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
        // Restores the series and area of the level last chosen. The defaults are series 1 and the freestyle area.
        this.series = TDPlayerPrefs.GetInt("LvlMan_CurSeries", 1);
        this.selectedArea = (TFLevelManager.AreaType)TDPlayerPrefs.GetInt("LvlMan_CurArea", (int)TFLevelManager.AreaType.freestyle);
        if (this.levelSummary)
        {
            TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
            // Must run before UpdateState so that the summary reflects the chosen level.
            levelManager.SetLevelToNextInArea(this.series, this.selectedArea);
            this.levelSummary.UpdateState();
        }
        FECommonBackground.Show();
        if (TFLevelManager.GetLevelInProgressState() == TFLevelManager.LevelInProgressStates.Scored)
        {
        }
    }
}
