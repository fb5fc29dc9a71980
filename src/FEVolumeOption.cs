/*
 * Binds an FESliderBar to the TFSoundMgr volume named by volumeID. Enabling loads the stored
 * volume into the slider, and dragging writes it back.
 */
using UnityEngine;

[RequireComponent(typeof(FESliderBar))]
public class FEVolumeOption : MonoBehaviour
{
    public string volumeID;

    FESliderBar slider;

    void Awake()
    {
        slider = GetComponent<FESliderBar>();
        slider.valueChangedCallBack += ValueChanged;
    }

    private void ValueChanged(float newValue, FESliderBar.Stages stage)
    {
        // Other slider stages are ignored, and the value is rounded to an integer before storing,
        // so 62.6 is stored as 63.
        if (stage == FESliderBar.Stages.EndDrag || stage == FESliderBar.Stages.Drag)
        {
            if (UtilsMonoSceneSingleton<TFSoundMgr>.Exists())
            {
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetVolume(volumeID, Mathf.RoundToInt(newValue));
            }
        }
    }

    void OnEnable()
    {
        slider.CurrentValue = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.GetVolume(volumeID);
    }
}
