/*
 * Sets its GameObject active on enable only when Everyplay reports support and the device has more
 * than one processor; the opposite flag inverts this.
 */
using UnityEngine;

public class FEVisibleIfEveryplaySupported : MonoBehaviour
{
    public bool opposite;
    void OnEnable()
    {
        bool result = true;
        if (!Everyplay.SharedInstance.IsSupported() || SystemInfo.processorCount <= 1) { result = false; }
        
        if(opposite)
        {
            // flip result
            result = !result;
        }
        
        gameObject.SetActive(result);
    }
}
