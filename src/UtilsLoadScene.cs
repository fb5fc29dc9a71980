using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// on play moves all new top level gameobjects to parent of this script object
[ExecuteInEditMode]
public class UtilsLoadScene : MonoBehaviour {

	[HideInInspector] 
	[SerializeField]
	private bool loadInEditorOnly;
	
	[ExposeProperty]
	public bool LoadInEditorOnly			
	{								
		get							
		{							
			return loadInEditorOnly;			
		}
							
		set
		{	
			loadInEditorOnly = value;
		}
	}
	
	[HideInInspector] 
	[SerializeField]
	private string scenePath = string.Empty;
	
	[ExposeProperty]
	public string ScenePath			
	{								
		get							
		{							
			return scenePath;			
		}
							
		set
		{	
			// A new path first unloads the objects of the scene loaded under the old one.
			if( value.CompareTo( scenePath ) != 0)
			{
				if( Loaded() )
				{
					UnloadLevel();	
				}
				
				scenePath = value;
				UpdateSceneName();
			}
		}
	}
	
	[HideInInspector] 
	[SerializeField]
	private string loadedName = string.Empty;
	
	[SerializeField] [HideInInspector]
	private string sceneName = string.Empty;
	
	
	private void UpdateSceneName()
	{
		// Keeps the last segment of the path, splitting on either slash. For example,
		// "Scenes/Menu/Shop" gives "Shop".
		string[] atoms = scenePath.Split(  new char[] { '/', '\\' } );
		
		sceneName = string.Empty;
        if( atoms.Length > 0 ) 
		{
            sceneName = atoms[ atoms.Length-1 ];
        }
	}
	
	[HideInInspector] 
	[SerializeField]
	private List <GameObject> loaded = new List <GameObject>();
	
	public string SceneName
	{
		get
		{
			return sceneName;
		}
	}
	
	public enum Products
	{
		Eddie,
		Rider,
		Santa,
	}
	
	public Products[] optionallySpecifyProducts;

	
	/// <summary>
	/// Keys are upper-case scene names. A null value means the scene was registered by
	/// AddLoadedScene rather than by a component.
	/// </summary>
	static Dictionary <string,UtilsLoadScene> loadedScenes = new Dictionary <string,UtilsLoadScene>(); 
	
	/// <summary>
	/// A missing or empty product list loads everywhere. Otherwise the scene loads only if the list
	/// contains Products.Santa.
	/// </summary>
	bool ShouldLoad()
	{
		if( optionallySpecifyProducts != null && optionallySpecifyProducts.Length > 0 )
		{
			bool isSanta = false;
			
			foreach( Products product in optionallySpecifyProducts )
			{
				if( product == Products.Santa ) isSanta = true;
			}
			
			if( !isSanta )
				return false;
					
		}
		
		return true;
	}
	
	private bool loading = false;
	private bool alreadyLoadedFlag =  false;
	private bool awoken = false;
	
	void Awake() 
	{
		if( !ShouldLoad() ) 
		{
			enabled = false;
			Destroy( gameObject ); // why not, make it super efficient for production (artist won't like it, but hey)
			return;
		}
		
		UpdateSceneName();
		SetSceneName();
	
		awoken = true;
		if( !loadInEditorOnly ) LoadLevel();
    }
	
	public static System.Action allUtilsLoadSceneLoadedEvent = null;
	
	/// <summary>
	/// May run right after Awake. PreLoadLevel's name checks keep a second load from starting.
	/// </summary>
	void OnEnable()
	{
		if( !ShouldLoad() ) 
		{
			enabled = false;
			return;
		}
		
		SetSceneName();
		
		awoken = true;
		if( !loadInEditorOnly ) LoadLevel();
	}

	// also change the sceneName for Endless to the devBuild Name
	private void SetSceneName()
	{
		sceneName = UtilsHistory.GetSceneName(sceneName);
		
	}
	
	public bool Loaded()
	{
		// True once loading has finished and the scene was either loaded here or found already
		// loaded elsewhere.
		return ( alreadyLoadedFlag || sceneName.CompareTo( loadedName ) == 0) && loading == false;
	}
	
	/// <summary>
	/// False while any registered component is still loading, or any component found in memory has
	/// not yet awoken. Entries with loadInEditorOnly and null entries are ignored.
	/// </summary>
	public static bool AllLoaded()
	{	
		bool allLoaded = true;
		
		foreach( KeyValuePair <string, UtilsLoadScene> pair in loadedScenes )
		{
			if( pair.Value != null )
			{
				if( !pair.Value.loadInEditorOnly )
				{ 
					if( !pair.Value.Loaded() || pair.Value.loading )
					{
			            // set to false but break incase we go into editor breakpoints
			            allLoaded = false; 
					    return false;
					}
				}
			}
		}
		
		// this check is incase Start function (which also checks if it should load is slow to get to, incase we are loading
		//  a LOT of UtilsLoadScenes at once (i.e merging Eddie and Rider into one scene)
		Object[] objects = Resources.FindObjectsOfTypeAll( typeof(UtilsLoadScene) );
		foreach(Object o in objects)
		{
			UtilsLoadScene uls = o as UtilsLoadScene;
			
			if( !uls.awoken )
			{
			   if( !uls.loadInEditorOnly )
			   {
				  allLoaded = false; 
				  return false;
			   }
			}
		}
		
		return allLoaded;
	}
	
	public bool AllScenesLoaded 
	{
		get
		{
			return AllLoaded();
		}
	}
	
	
	private List <Transform> alreadyLoaded;
	
	public static bool LoadedByUtilsLoadScene( string sceneName )
	{
		sceneName = sceneName.ToUpper();
		return loadedScenes.ContainsKey( sceneName );
	}
	
	public static void AddLoadedScene(string name)
	{
		name = name.ToUpper();
		if( loadedScenes.ContainsKey( name ) )
		{
			Debug.LogWarning("AddLoadedScene trying to add " + name + " when it already exists.");
			return;
		}
		
		loadedScenes.Add( name, null );
	}
	
	public static bool LoadingOrLoaded( string sceneName )
	{
		return UtilsLoadScene.LoadedByUtilsLoadScene( sceneName ) ||
				UtilsScene.IsSceneLoaded( sceneName );
	}
		
	public bool PreLoadLevel()
	{
		// Returns true only when a new load should start. When the scene is already loaded or
		// loading, the component just flags itself as loaded.
		if( loadedName.CompareTo( sceneName ) == 0 || LoadingOrLoaded( sceneName ) )
		{
			alreadyLoadedFlag = true; 
			return false;
		}
		
		if( loadedName != null && loadedName.Length > 0 && loadedName.CompareTo( sceneName ) != 0 )
		{
			UnloadLevel();
		}
		
		if( sceneName == null || sceneName.Length == 0 )
		{
			return false;
		}
		
		loadedName = sceneName;
		loading = true;
		
		// Registered before the async load starts, so other components see the name as loading.
		// The check above keeps Add from meeting a duplicate key.
		loadedScenes.Add( sceneName.ToUpper(), this );
		return true;
	}
	
	void OnDestroy() 
	{
		loadingList.Remove(this);
	}
	
	// removes a scene just by name
	public static void Remove( string scene ) 
	{
		scene = scene.ToUpper();
		if( loadedScenes.ContainsKey( scene ) )
		{
			loadedScenes.Remove( scene );
		}
	}
	
	public void UnloadLevel()
	{
		foreach( GameObject gO in loaded )
		{
			Destroy( gO );
		}
		
		loaded.Clear();
		
		loadedScenes.Remove( loadedName.ToUpper() );
		
		loadedName = string.Empty;
	}
	
	public void PostLoadLevel()
	{	
		if( alreadyLoaded != null && alreadyLoaded.Count > 0 )
		{	
			// now add any new objects
			Object [] objects  = Resources.FindObjectsOfTypeAll( typeof( GameObject ) );
			foreach(Object o in objects)
			{
				GameObject gO = o as GameObject;
				
				// Root objects missing from the alreadyLoaded snapshot count as coming from this
				// load. They are parented to this object's parent and recorded for UnloadLevel.
				if( gO.transform.parent == null && !alreadyLoaded.Contains( gO.transform ) )
				{
					loaded.Add ( gO );
					try 
					{
						gO.transform.parent = transform.parent;
					}
					catch(System.Exception e)
					{
						// happens if object destroyed instantly on startup
						Debug.Log("Failed to set transform on " + gO + " " + e.Message);
					}
				}
			}
			
			Debug.Log("MOvedListOfObjects " + name );
			
			alreadyLoaded.Clear();
			alreadyLoaded = null;	
		}
		
		loading = false;
		
		// Whichever component finishes last fires the all-loaded events.
		if( AllLoaded() )
		{
			if( allUtilsLoadSceneLoadedEvent != null ) allUtilsLoadSceneLoadedEvent();
			UtilsScene.SendAllLoaded();
		}
		
		Destroy( gameObject );
	}
	
	/// <summary>
	/// A static queue shared by every component. DoLoad polls every 0.02 s until it reaches the
	/// head, so additive loads run one at a time in request order.
	/// </summary>
	static List <UtilsLoadScene> loadingList = new List<UtilsLoadScene>();
	public void LoadLevel()
	{
		if( PreLoadLevel() )
		{		
			StartCoroutine( DoLoad() );
		}
		else
		{
			// ensures if we are calling a single scene multiple times (by another UtilsLoadScene).. 
			//   that we won't destroy the other components
			string loadedKey = sceneName.ToUpper();
			// A duplicate is destroyed unless it is the component registered for this name.
			if( !loadedScenes.ContainsKey( loadedKey ) || loadedScenes[ loadedKey ] != this )
			{
				Destroy( gameObject );
			}
		}
	}
	
	bool IsASceneObject( GameObject gO )
	{
		return true;
	}
	
	void MakeListOfExistingGameObjects()
	{	 
		
		alreadyLoaded = new List <Transform>();
		
		Object [] objects  = Resources.FindObjectsOfTypeAll( typeof( GameObject ) );
		
		foreach(Object o in objects)
		{
			GameObject gO = o as GameObject;
			
			if( gO.transform.parent == null ) 
			{
				alreadyLoaded.Add( gO.transform );
			}
		}
	}
	
	string GetSceneToLoad()
	{
		if( sceneName.Contains("Endless") )
		{
			
		}
		return sceneName;
	}
	
	IEnumerator DoLoad()
	{
		loadingList.Add(this);
		
		while( loadingList[0] != this )
		{
			yield return new WaitForSeconds(0.02f);
		}
		
		float prevTime = Time.time;
		
		string path = GetSceneToLoad();
		CyneRen.PassCheckpoint("Load_" + path);
		MakeListOfExistingGameObjects();
		AsyncOperation async = Application.LoadLevelAdditiveAsync( path );
		yield return async;
		CyneRen.PassCheckpoint("Loaded_" + path);
		PostLoadLevel();
		
		// Unity delays Destroy to the end of the frame, so this still runs after PostLoadLevel and
		// lets the next queued load start.
		loadingList.Remove(this);
	}	
}
