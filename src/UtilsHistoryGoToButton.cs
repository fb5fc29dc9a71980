using UnityEngine;

/// <summary>
/// Utils history go to button.
/// Used as a shortcut to UtilsHistory GoTo functionality
/// Use it instead of custom code or redirect to history
/// </summary>

public class UtilsHistoryGoToButton : MonoBehaviour {
	
	public string gotoScene;
	
	public float delayInEnteringScene=0.0f;
	public float delayHidingFromScene=0.0f;
	
	public bool  useDefaultTimes=true;
	
	/// <summary>
	/// The default times wait 0.5 s both before showing and before hiding. The name passes through
	/// GetSceneName.
	/// </summary>
	public void OnRelease( UIUser user ) 
	{
		if( useDefaultTimes )
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo( gotoScene, 0.5f, 0.5f );
		else
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo( gotoScene, delayInEnteringScene, delayHidingFromScene );
	}

}
