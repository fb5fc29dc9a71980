using UnityEngine;

/// <summary>
/// The pop-up that tells of a series finished, with its total score, at the series screen's pop-up
/// size. A tap closes it.
/// </summary>
public class FETourCompleted : MonoBehaviour
{
	public CCText scoreText;

	public void Show(int totalScore, FESeriesScreen screen)
	{
		scoreText.Text = string.Format(Language.Get("TourCompleted"), totalScore);
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(screen.popUpSize, gameObject);
	}

	void OnRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(null);
	}
}
