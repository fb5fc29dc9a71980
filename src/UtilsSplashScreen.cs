using UnityEngine;

// Class that will be attached to the splash screen.
public class UtilsSplashScreen : MonoBehaviour
{
	
    /// <summary>
    /// Start and Update are empty, so this component has no runtime effect.
    /// </summary>
    void Start() {
    }
    // Update is called once per frame
    void Update () {
    }
}
