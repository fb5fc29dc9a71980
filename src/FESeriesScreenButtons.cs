/*
 * Gives each series-screen button one action and shows or hides it by consecutive-mode progress,
 * both on load and whenever FESeriesScreen calls OnEnter. On release, Quit asks for confirmation
 * first, Back and Continue leave the series and step back in history, and Play goes on to power-up
 * selection.
 */
using System;
using UnityEngine;


#region class FESeriesScreenButtons

public class FESeriesScreenButtons : MonoBehaviour
{
	public enum ButtonAction
	{
		Quit,
		Back,
		Play,
		Continue
	}
	
	#region Member Variables

	public ButtonAction		action;

	#endregion
	

	#region Start and Update

	void	Start()
	{
		// Visibility is first set only once the LevelDefinitions scene has loaded.
		UtilsScene.CallWhenLoaded( "LevelDefinitions", LevelsLoaded );
	}

	void	LevelsLoaded( System.Object userData )
	{
		OnEnter();
		
	}
	
	/// <summary>
	/// Visibility by progress: Quit from 2 up to numLevelsPlayedInConsecutiveGameMode, Back at 1 or
	/// below, Play up to numLevelsPlayedInConsecutiveGameMode, Continue only past it.
	/// </summary>
	public void OnEnter()
	{
		// If numLevelsPlayedInConsecutiveGameMode were 5, progress 1 would show Back and Play,
		// progress 3 Quit and Play, and progress 6 only Continue.
		switch( action )
		{
			case ButtonAction.Quit:
				gameObject.SetActive( TFLevelManager.GetConsecutiveModeProgress() > 1 && TFLevelManager.GetConsecutiveModeProgress() <= TFLevelManager.numLevelsPlayedInConsecutiveGameMode );
				break;
				
			case ButtonAction.Back:
				gameObject.SetActive( TFLevelManager.GetConsecutiveModeProgress() <= 1 );
				break;
				
			case ButtonAction.Play:
				gameObject.SetActive( TFLevelManager.GetConsecutiveModeProgress() <= TFLevelManager.numLevelsPlayedInConsecutiveGameMode );
				break;
				
			case ButtonAction.Continue:
				gameObject.SetActive( TFLevelManager.GetConsecutiveModeProgress() > TFLevelManager.numLevelsPlayedInConsecutiveGameMode );
				break;
		}		
	}
	
	#endregion
	


	#region UI Callbacks

	void	OnRelease( UIUser user )
	{
		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;

		switch( action )
		{
			case ButtonAction.Quit:
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("QuitSeriesSure"), Language.Get("No"), Language.Get("Yes"), OnQuit );
				break;
			case ButtonAction.Back:
			// Back and Continue share one path: screen-change sound, then a step back in history,
			// then quitting consecutive mode.
			case ButtonAction.Continue:
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
				UtilsMonoSingleton<UtilsHistory>.Instance.GoBack( 0.0f, 0.5f );
				levelManager.QuitConsecutiveMode();
				break;
			case ButtonAction.Play:
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
				UtilsMonoSingleton<UtilsHistory>.Instance.GoTo( "PowerUpSelect", 0.0f, 0.5f );
				break;
		}
	}

	void	OnQuit( int answer, System.Object userData )
	{
		// Only answer 2 leaves the series; any other answer keeps it running.
		if ( answer == 2 )
		{ // OK
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ChangeScreen();
			UtilsMonoSingleton<UtilsHistory>.Instance.GoBack( 0.0f, 0.5f );
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.QuitConsecutiveMode();
		}
	}
	#endregion
}
#endregion
