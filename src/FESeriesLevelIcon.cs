/*
 * Shows one level of a series: its displayed number and the consecutive-mode score stored for that
 * level. UpdateStatus refreshes both from the TFLevelManager singleton once the LevelDefinitions
 * scene has loaded and again whenever SetSeries is called.
 */
using System;
using UnityEngine;

#region class FESeriesLevelIcon

public class	FESeriesLevelIcon	: MonoBehaviour
{
	#region Member variables

	public	CCText					levelText;
	public	CCText					scoreText;
	
	private bool					showDone = false;
	public	int						series;
	public	int						level;
	public	int						userLevelNo;

	#endregion

	#region	Start and Update

	void	Start()
	{
		UtilsScene.CallWhenLoaded( "LevelDefinitions", LevelDefinitionsLoaded );
	}

	void	LevelDefinitionsLoaded( System.Object userData )
	{
		UpdateStatus();
	}
	
	public void	SetSeries( int series )
	{
		this.series = series;
		UpdateStatus();
	}
	
	public void	SetScore( int score )
	{
		if ( scoreText )
		{
			// A score of zero or below hides the score text, including the -1 that FESeriesScreen
			// passes for levels not yet played.
			scoreText.gameObject.SetActiveRecursively( score > 0 );
			scoreText.Text = score.ToString();
		}	
	}
	
	public void	UpdateStatus()
	{
		// The label shows userLevelNo, while the score below is looked up by level.
		if ( levelText )
			levelText.Text = userLevelNo.ToString();

		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;

		// do values
		SetScore( levelManager.GetConsecutiveScore( level ) );
		
	}
	#endregion
}
#endregion
