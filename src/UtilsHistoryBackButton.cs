using UnityEngine;

/// <summary>
/// Utils history back button.
/// Used as a shortcut to UtilsHistory GoBack functionality
/// Use it instead of custom code or redirect to history
/// </summary>

public class UtilsHistoryBackButton : MonoBehaviour {
	
	public float delayInEnteringScene=0.0f;
	public float delayHidingFromScene=0.0f;
	
	public bool  useDefaultTimes=true;

	public static System.Action onRelease = null;
	
	/// <summary>
	/// onRelease fires before GoBack. The default times show at once and hide after 0.5 s. With
	/// fewer than two history entries nothing moves.
	/// </summary>
	public void OnRelease( UIUser user ) 
	{
		if( onRelease != null ) onRelease();
		
		if( useDefaultTimes )
			UtilsMonoSingleton<UtilsHistory>.Instance.GoBack( 0.0f, 0.5f );
		else
			UtilsMonoSingleton<UtilsHistory>.Instance.GoBack( delayInEnteringScene, delayHidingFromScene );
	}

}
