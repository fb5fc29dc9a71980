/*
 * Keeps a static stack of shown scene objects and moves between them. GoTo, PopUp, GoBack and the
 * reset methods all end in DoGoTo, which updates the stack and queues a HistoryGoToOperation with
 * realtime deadlines for hiding the current scene and showing the target. Update runs that queue
 * each frame, sending leave, enter and focus messages as deadlines pass, and disables itself when
 * the queue is empty. Scenes that are not yet loaded are loaded additively first, and a load
 * callback finishes the move.
 */
using UnityEngine;
using System.Collections.Generic;

public class UtilsHistory : UtilsMonoSingleton<UtilsHistory>
{

	/// <summary>
	/// One stack element. wasHidden is true when pushed and is overwritten with leaveCurrentScene
	/// whenever another scene is opened over this one; GoBack passes it as enterScene, so a scene
	/// covered only by a pop-up regains focus without being re-entered.
	/// </summary>
	private class HistoryEntry
	{
		public GameObject scene;
		public bool wasHidden;

		public HistoryEntry(GameObject scene, bool wasHidden)
		{
			this.scene = scene;
			this.wasHidden = wasHidden;
		}
	};
	
	/// <summary>
	/// The last element is the current scene.
	/// </summary>
	private static List <HistoryEntry> history = new List <HistoryEntry>();
	
	// the delay to delayHidingfromScene and ShowScene are both in realtime.
	private int lastMoveDirection=0;
	public int LastMoveDirection
	{
		get
		{
			return lastMoveDirection;
		}
	}
	
	/////////////////////////////////////////////////////////
	// Show and hide operations are scheduled using a GoToOperation
	// this not only allows us to run furture / back operation separately
	// but also to run multiple at once in the case of jumping 2 scenes forwards
	// or backwards
	/////////////////////////////////////////////////////////
	
	private class HistoryGoToOperation
	{
		public bool begun;
		
		public float timeToHideScene;
		public GameObject hideScene;
		
		public float timeToShowScene;
		public GameObject showScene;
		
		public bool forwards;
		public bool enterScene;
		public bool leaveCurrentScene;
		
		/// <summary>
		/// Called each Update until it returns true. The first call records the showing and hiding
		/// scenes on the singleton and sends focus-loss messages; after that each phase fires once
		/// its realtime deadline passes, and its time is then zeroed so the &gt; 0 checks stop it
		/// firing again.
		/// </summary>
		public bool Process()
		{
			if( !begun ) 
			{
				UtilsMonoSingleton<UtilsHistory>.Instance.showingScene = showScene;
				UtilsMonoSingleton<UtilsHistory>.Instance.hidingScene = hideScene;
				if( hideScene )
					hideScene.BroadcastMessage( "OnLoseFocus", SendMessageOptions.DontRequireReceiver );

				if( hideScene && leaveCurrentScene ) 
					hideScene.BroadcastMessage( "OnBeginLeave", SendMessageOptions.DontRequireReceiver );
				
				begun = true;
			}
			
			if( timeToHideScene > 0.0f && timeToHideScene <= Time.realtimeSinceStartup ) 
			{
				
				timeToHideScene = 0.0f;
				if( hideScene ) {
					if( leaveCurrentScene )
						hideScene.BroadcastMessage( "OnLeave", SendMessageOptions.DontRequireReceiver );
					
					// On a back move DoGoTo has already popped the scene being left, so this pop
					// removes the target, which the show phase pushes again. Example with [A, B]
					// and GoBack(0, 0.5): DoGoTo leaves [A], the show phase runs first giving [A,
					// A], then this hide step leaves [A].
					if( !forwards )
						history.RemoveAt( history.Count-1 );
					
					if( leaveCurrentScene )
						hideScene.BroadcastMessage( "OnLeaveCompleted", SendMessageOptions.DontRequireReceiver );
				}
				
				UtilsMonoSingleton<UtilsHistory>.Instance.ProcessRemoveLastScreen();
				
			}
			
			if( timeToShowScene > 0.0f && timeToShowScene <= Time.realtimeSinceStartup ) 
			{
				
				timeToShowScene = 0.0f;
				
				// The scene is activated only when it carries a UtilsScene and is being entered;
				// OnGainFocus is sent in every case.
				UtilsScene us = showScene.GetComponent<UtilsScene>();
				if( us && enterScene ) 
					showScene.active = true;
				
				history.Add(new HistoryEntry(showScene, true));
				
				
				if( enterScene ) {
					if( us )
						us.OnPreEnter();
					
					showScene.BroadcastMessage( "OnEnter", SendMessageOptions.DontRequireReceiver );	
				}
				
				
				showScene.BroadcastMessage( "OnGainFocus", SendMessageOptions.DontRequireReceiver );
			}
			
			return ( timeToHideScene <= 0.0f && timeToShowScene <= 0.0f );
		}
	}
	
	////////////////////////////////////////////////////////////////////////
	// class member vars 
	////////////////////////////////////////////////////////////////////////
	
	private static List <HistoryGoToOperation> operations = new List <HistoryGoToOperation>();
	private GameObject showingScene;
	
	public GameObject ShowingScene
	{
		get
		{
			return showingScene;
		}
	}
	private GameObject hidingScene;
	
	public GameObject HidingScene
	{
		get
		{
			return hidingScene;
		}
	}
	
	
	/// <summary>
	/// One-shot flag, read and cleared by the next DoGoTo, which then hides no scene.
	/// </summary>
	private bool dissableHide = false;
	
	public static System.Action<string> doGoToStartEvent = null;
	
	public static bool HistoryHasQueuedOperations()
	{
		return operations.Count > 0;
	}
	
	////////////////////////////////////////////////////////////////////////
	// class functions 
	////////////////////////////////////////////////////////////////////////
	
	public override void Init()
	{		
	}
	
	public void PopUp( GameObject gO )
	{
		PopUp( gO, 0.0f , 0.0f );
	}
	
	public void PopUp( GameObject gO, float delayInEnteringToScene, float delayHidingfromScene )
	{
		DoGoTo( gO, true , false, delayInEnteringToScene, delayHidingfromScene, true, true );
	}
	
	public void GoTo( GameObject gO )
	{
		GoTo( gO, 0.0f , 0.0f );
	}

	public void GoTo( GameObject gO, float delayInEnteringToScene, float delayHidingfromScene )
	{
		DoGoTo( gO, true , true , delayInEnteringToScene, delayHidingfromScene,  true, true);
	}
	
	public void GoTo( string sceneName, string cameFrom, float delayInEnteringToScene, float delayHidingfromScene )
	{
		GoTo(sceneName, UtilsScene.GetLoadedScene(cameFrom).gameObject, delayInEnteringToScene, delayHidingfromScene);
	}

	public void GoTo( string sceneName, GameObject cameFrom, float delayInEnteringToScene, float delayHidingfromScene )
	{
		// Pushes cameFrom unless it is already current, so the following GoTo hides it.
		if(cameFrom && CurrentHistory() != cameFrom)
		{
			history.Add(new HistoryEntry(cameFrom, true));
		}
		
		GoTo(sceneName, delayInEnteringToScene, delayHidingfromScene);
		
	}
	
	public GameObject CurrentHistory()
	{
		if( history.Count > 0 ) 
		{
			return history[history.Count-1].scene;
		}
		return null;
	}
	
	public void GoTo( string sceneName)
	{
		GoTo(sceneName, 0.0f , 0.0f );
	}

	// combines the scene name with the Endless buildtype. used to ensure scenes are loaded even when an alternate scene is used
	public static string GetSceneName(string sceneName)
	{
		// Example: for "Menu" this returns "MenuEndless" when that scene can be loaded, otherwise
		// "Menu"; names already containing Endless come back unchanged.
		if(sceneName.Contains("Endless"))
			return sceneName;

		string endlessSceneName = sceneName + "Endless";
		if(Application.CanStreamedLevelBeLoaded(endlessSceneName))
			return endlessSceneName;

		return sceneName;
	}

	
	/// <summary>
	/// Appends each loaded scene named before the last '/' onto the existing stack without clearing
	/// it, logging and skipping any that are not loaded, then goes to the last name with no scene
	/// hidden. Unlike ResetAndTransitionTo, the intermediate names are not passed through
	/// GetSceneName.
	/// </summary>
	public void ResetAndGoTo( string historyPath )
	{
		string[] atoms = historyPath.Split('/');

		for(int i=0; i<atoms.Length-1; i++)
		{
			if( !UtilsScene.IsSceneLoaded( atoms[i] ) )
			{
				Debug.LogError("Scene '" + atoms[i] + " not loaded in ResetAndGoTo" );
				continue;
			}

			GameObject gO = UtilsScene.GetLoadedScene( atoms[i] ).gameObject;
			history.Add( new HistoryEntry( gO, true ) );
		}
		
		if( atoms.Length > 0 )
		{
			dissableHide = true;
			GoTo( atoms[ atoms.Length - 1] );
		}
	}
	
	private HistoryEntry removeLastScreen = null;
	
	/// <summary>
	/// Rebuilds the stack from the path but puts the old top entry back on top, so the GoTo hides
	/// it after 0.5 s, and marks it for ProcessRemoveLastScreen to drop once hidden. Example: [X,
	/// Y] with "Main/Shop" gives [Main, Y], then [Main, Y, Shop] when Shop shows, then [Main, Shop]
	/// after Y hides.
	/// </summary>
	public void ResetAndTransitionTo( string historyPath )
	{
		string[] atoms = historyPath.Split('/');
		
		HistoryEntry firstHistoryEntry = history.Count > 0  ? history[history.Count - 1] : null;
	
		history.Clear();
		
		for(int i=0; i<atoms.Length-1; i++)
		{
			if( !UtilsScene.IsSceneLoaded( GetSceneName(atoms[i]) ) )
			{
				Debug.LogError("Scene '" + atoms[i] + " not loaded in ResetAndGoTo" );
				continue;
			}
			
			GameObject gO = UtilsScene.GetLoadedScene( GetSceneName(atoms[i]) ).gameObject;
			history.Add( new HistoryEntry( gO, true ) );
		}
		
		if( atoms.Length > 0 )
		{
			if( firstHistoryEntry != null ) history.Add(firstHistoryEntry);
			removeLastScreen = firstHistoryEntry;
			
			dissableHide = firstHistoryEntry == null;
			GoTo( atoms[ atoms.Length - 1], 0.0f, 0.5f );
		}
	}
	
	/// <summary>
	/// Runs at the end of every operation's hide phase and clears the mark whether or not an entry
	/// was removed.
	/// </summary>
	public void ProcessRemoveLastScreen()
	{
		if( removeLastScreen != null ) {
			history.Remove(removeLastScreen);
		}	
		
		removeLastScreen = null;
	}
	
	public void GoTo( string sceneName, float delayInEnteringToScene, float delayHidingfromScene )
	{
		GoTo( sceneName, delayInEnteringToScene, delayHidingfromScene, false);
	}
	
	public void PopUp( string sceneName, float delayInEnteringToScene, float delayHidingfromScene )
	{
		GoTo( sceneName, delayInEnteringToScene, delayHidingfromScene, true);
	}
	
	/// <summary>
	/// Unloaded scenes are loaded additively and registered with UtilsLoadScene, with the delays
	/// and pop-up flag held in fields until CompleteGoToOnLoad. Only one load is tracked: a newer
	/// call hands the pending callback to UtilsScene.RemoveCallWhenLoaded and overwrites the stored
	/// values.
	/// </summary>
	private void GoTo( string sceneName, float delayInEnteringToScene, float delayHidingfromScene, bool popUp )
	{
		sceneName = GetSceneName(sceneName);
	
		if( !UtilsScene.IsSceneLoaded( sceneName ) )
		{
			if( asyncGoTo != null )
			{
				UtilsScene.RemoveCallWhenLoaded( asyncGoTo );

				Debug.LogWarning(" UtilsHistory.GoTo called when previous GoTo has not completed yet due to load not completing. Consider implimenting a linked list the history will now ignore the previous GoTo command '" + asyncGoTo.names[0] + "' and go straight to the new scene '" + sceneName + "'" );
				
			}
			
			Debug.Log("Load " + sceneName);
			UtilsLoadScene.AddLoadedScene(sceneName);
			Application.LoadLevelAdditive( sceneName );
			
			this.delayInEnteringToScene = delayInEnteringToScene;
			this.delayHidingfromScene = delayHidingfromScene;
			this.popUp = popUp;
			asyncGoTo = UtilsScene.CallWhenLoaded(sceneName, new UtilsScene.SceneLoaded(CompleteGoToOnLoad), sceneName );
		}
		else
		{
			GameObject gO = UtilsScene.GetLoadedScene( sceneName ).gameObject;
			
			DoGoTo( gO, true , !popUp, delayInEnteringToScene, delayHidingfromScene,  true, true);
		}
	}
	
	private UtilsScene.SceneLoadedCallBackData asyncGoTo = null;
	
	private float delayInEnteringToScene;
	private float delayHidingfromScene;
	private bool popUp;
	
	/// <summary>
	/// Unlike the other paths this passes DoUpdateNow false, so the operation first runs on the
	/// next Update.
	/// </summary>
	private void CompleteGoToOnLoad( object userData )
	{
		string sceneName = userData as string;
		
		GameObject gO = UtilsScene.GetLoadedScene( sceneName ).gameObject;
		
		asyncGoTo = null;
		
		DoGoTo( gO, true , !popUp, delayInEnteringToScene, delayHidingfromScene, true, false);
	}
	
	public void GoBack( float delayInEnteringToScene, float delayHidingfromScene )
	{
		// Needs at least two entries: the current scene and the one below it, which becomes the
		// target.
		if( history.Count > 1 ) 
		{
			DoGoTo( history[history.Count-2].scene, history[history.Count-2].wasHidden, true, 
			        delayInEnteringToScene , delayHidingfromScene, false, true  );	
		}
	}
	
	public void GoBack()
	{
		if( history.Count > 1 ) 
		{
			DoGoTo( history[history.Count-2].scene, history[history.Count-2].wasHidden, true,
			        0.0f , 0.0f, false, true );		
		}
	}
	
	private void DoGoTo( GameObject gO, bool enterScene, bool leaveCurrentScene, float delayInEnteringToScene, float delayHidingfromScene, bool forwards, bool DoUpdateNow  )
	{	
		// Update calls Enable once for each finished operation.
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Disable();
		
		if( doGoToStartEvent != null ) doGoToStartEvent( gO.name );
		
		HistoryGoToOperation operation = new HistoryGoToOperation();
		
		operation.begun = false;
		
		operation.timeToHideScene = Time.realtimeSinceStartup + delayHidingfromScene;
		operation.timeToShowScene = Time.realtimeSinceStartup + delayInEnteringToScene; 
		
		operation.enterScene = enterScene;
		operation.leaveCurrentScene = leaveCurrentScene;
		
		operation.showScene = gO;
		if( dissableHide ) {
			dissableHide = false;
			operation.hideScene = null;
		}
		else {
			operation.hideScene = CurrentHistory();
		}
		
		operation.forwards = forwards;
		
		if( history.Count > 0 ) 
		{
			// Records whether the current scene is really being left, which GoBack later reads as
			// enterScene.
			history[history.Count-1].wasHidden = leaveCurrentScene; 
		}
		
		if( !forwards ) 
		{
			history.RemoveAt( history.Count-1 );
		}
		
		operations.Add( operation );
		
		enabled = true;
		lastMoveDirection = forwards? 1: -1;
		
		if( DoUpdateNow ) // sometimes we want to make sure things have 1 frame inbetween (i.e level completed screen that can appear due to an item we are hiding)
			Update();
	}
	
	/// <summary>
	/// Runs operations strictly in order: a later one is not processed until the one before it
	/// returns true. DoGoTo enables this component and it disables itself once nothing is queued.
	/// </summary>
	void Update() 
	{
		while( operations.Count > 0 ) 
		{
			if( !operations[0].Process() )
				break;
			operations.RemoveAt(0);
			
			UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
		}
		
		if( operations.Count == 0 ) 
		{
			enabled = false;	
		}
	}
}
