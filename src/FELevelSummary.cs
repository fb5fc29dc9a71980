using UnityEngine;

/// <summary>
/// The level chosen on the level select screen: its name, best score and stars.
/// </summary>
public class FELevelSummary : MonoBehaviour
{
	public CCText levelName;
	public CCText score;
	public TDQuad[] stars;

	/// <summary>
	/// Shows the level manager's current level. A level not yet scored shows no score.
	/// </summary>
	public void UpdateState()
	{
		TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		levelName.Text = TFLevelManager.GetLevelName(level);
		score.gameObject.SetActive(level.GetScore() > 0);
		score.Text = level.GetScore().ToString();
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].enabled = level.GetNumStars() > i;
		}
	}
}
