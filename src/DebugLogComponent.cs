/// <summary>
/// Logs the object's name at Awake, Start, OnEnable, OnDisable and OnDestroy, so the order Unity
/// calls them in can be read from the console.
/// </summary>
public class DebugLogComponent : UnityEngine.MonoBehaviour
{
	void 
	Awake()
	{		
		UnityEngine.Debug.Log(name + " Awake()");
	}
	
	void 
	Start()
	{
		UnityEngine.Debug.Log(name + " Start()");
	}
	
	void 
	OnEnable()
	{
		UnityEngine.Debug.Log(name + " Enable()");
	}
	
	void 
	OnDisable()
	{
		UnityEngine.Debug.Log(name + " OnDisable()");
	}
	
	void 
	OnDestroy()
	{
		UnityEngine.Debug.Log(name + " OnDestroy()");
	}
}
