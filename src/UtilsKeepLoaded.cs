/*
 * Keeps its object across scene loads until Unload destroys it.
 */
using UnityEngine;

public class UtilsKeepLoaded : MonoBehaviour {

	void Awake () { 
		DontDestroyOnLoad(gameObject);	
	}
	
	public void Unload()
	{
		Destroy(gameObject);
	}
}
