/*
 * Mirrors log messages into the CCText of the first OnScreenDebug to wake, accumulating text in a
 * static string; Log always forwards to Debug.Log, even with no instance.
 */
using UnityEngine;

// Attach to a scope that isn't currently blacked out.
class OnScreenDebug : MonoBehaviour
{
    private static OnScreenDebug instance;
    
    private static string log;
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        } 
        else
        {
            // Later instances never become the target; only a warning is logged.
            Log("Two or more OnScreenDebug will not work in parrel! ");
        }
    }
    
    public static void LogClear()
    {
        if (instance != null)
        {
            log = string.Empty;
            instance.UpdateTextField();
        }
    }
    
    public static void Log(string message)
    {
        Debug.Log(message);
        if (instance != null)
        {
            log += message + " \n";
            instance.UpdateTextField();
        }
    }
    
    private void UpdateTextField()
    {
        // Requires a CCText on the same GameObject.
        CCText text = this.GetComponent<CCText>();
        text.Text = log;
    }
}
