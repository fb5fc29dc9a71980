/*
 * Stores a list of named local poses (position, scale, rotation) for this object, and either snaps
 * the transform to one or tweens to it with the Go library. The name-based calls find the first
 * entry with a matching name and forward its index to the index overloads, so an unknown name does
 * nothing. switchToTransform records the last index requested and is reapplied by OnEnable, in
 * edit mode as well. Each instance keeps one tween at a time. Starting a tween or a snap destroys
 * the current one, and the stored callback is handed over from TweenFinished.
 */
using UnityEngine;
using System.Collections.Generic;

[UnityEngine.ExecuteInEditMode()]
public class UtilsMultiTransform : MonoBehaviour {
    [System.Serializable]
    public class NamedTransform {
        public string name;
        public Vector3 localPosition;
        public Vector3 localScale;
        public Quaternion localRotation;
    }
    /// <summary>
    /// Entries are searched in order, so with duplicate names only the first one can be reached by
    /// name.
    /// </summary>
    public List<NamedTransform> transforms = new List<NamedTransform>();

    /// <summary>
    /// Index of the last pose moved or tweened to. OnEnable snaps back to it. A value of -1 or one
    /// out of range makes that snap leave the transform unchanged.
    /// </summary>
    public int switchToTransform;

    public delegate void SetStateDelegate(object userData);
    /// <summary>
    /// The running tween, plus the callback and argument to hand over when it completes.
    /// </summary>
    private AbstractGoTween tween;
    private SetStateDelegate tweenCallBack;
    private object tweenCallBackData;

    public GoEaseType defaultEase = GoEaseType.CubicInOut;
    public float duration = 1.0f;

    public bool HasTransform(string name) {
        return (GetTransformIndex(name) >= 0);
    }

    /// <summary>
    /// Linear search that returns -1 when no entry matches, which is what HasTransform tests for.
    /// </summary>
    public int GetTransformIndex(string name) {
        for (int i = 0; i < transforms.Count; ++i) {
            NamedTransform t = transforms[i];
            if (t.name.CompareTo(name) == 0) {
                return i;
            }
        }
        return -1;
    }

    //-----------------------
    // Events:
    //-----------------------
    public void OnEnable() {
        // Re-enabling the component restores the pose last selected.
        MoveTo(switchToTransform);
    }

    //-----------------------
    // Methods:
    //-----------------------

    public void TweenTo(string name) {
        TweenTo(name, null, null, 0.0f);
    }

    public void TweenTo(string name, SetStateDelegate callback, object userData, float delay) {
        TweenTo(name, callback, userData, delay, defaultEase, duration);
    }

    public void TweenTo(string name, SetStateDelegate callback, object userData, float delay, GoEaseType ease, float duration) {
        int index = 0;
        foreach (NamedTransform t in transforms) {
            if (t.name.CompareTo(name) == 0) {
                TweenTo(index, callback, userData, delay, ease, duration);
                return;
            }
            ++index;
        }
    }

    public void TweenTo(int index) {
        TweenTo(index, null, null, 0.0f);
    }

    public void TweenTo(int index, SetStateDelegate callback, object userData, float delay) {
        TweenTo(index, callback, userData, delay, defaultEase, duration);
    }

    /// <summary>
    /// With an out-of-range index the config stays empty, yet a tween is still created and
    /// switchToTransform takes that index. No onComplete is attached in that case, so TweenFinished
    /// never runs for it.
    /// </summary>
    public void TweenTo(int index, SetStateDelegate callback, object userData, float delay, GoEaseType ease, float duration) {
        if (tween != null) {
            tween.destroy();
        }
        tweenCallBack = callback;
        tweenCallBackData = userData;

        GoTweenConfig config = new GoTweenConfig();
        if (index >= 0 && index < transforms.Count) {
            NamedTransform t = transforms[index];
            config.localPosition(t.localPosition, false);
            config.scale(t.localScale, false);
            // The stored quaternion is tweened through its Euler angles.
            config.localRotation(t.localRotation.eulerAngles, false);
            config.onComplete(TweenFinished);
            config.setDelay(delay);
            config.setEaseType(ease);
        }
        tween = Go.to(transform, duration, config);
        switchToTransform = index;
    }

    public void MoveTo(string name) {
        int index = 0;
        foreach (NamedTransform t in transforms) {
            if (t.name.CompareTo(name) == 0) {
                MoveTo(index);
                return;
            }
            ++index;
        }
    }

    /// <summary>
    /// Any running tween is cancelled first so that it cannot overwrite the new pose on later
    /// frames.
    /// </summary>
    public void MoveTo(int index) {
        if (tween != null) {
            Debug.Log("MoveTo called on " + this.name + " when tween in progress, destroying tween first!");
            tween.destroy();
            tween = null;
        }
        if (index >= 0 && index < transforms.Count) {
            NamedTransform t = transforms[index];
            transform.localPosition = t.localPosition;
            transform.localScale = t.localScale;
            transform.localRotation = t.localRotation;
        }
        switchToTransform = index;
    }

    public static void BroadcastTweenTo(string name) {
        BroadcastTweenTo(name, null, null, 0.0f);
    }

    public static void BroadcastTweenTo(string name, SetStateDelegate callback, object userData, float delay) {
        // Each instance returned tweens to the named pose if it has one, and each gets the same
        // callback and data, so the callback can run once per matching instance.
        Object[] allTransform = Object.FindSceneObjectsOfType(typeof(UtilsMultiTransform));
        foreach (Object obj in allTransform) {
            UtilsMultiTransform trans = obj as UtilsMultiTransform;
            trans.TweenTo(name, callback, userData, delay);
        }
    }

    public static void BroadcastTweenTo(string name, SetStateDelegate callback, object userData, float delay, GoEaseType ease, float duration) {
        Object[] allTransform = Object.FindSceneObjectsOfType(typeof(UtilsMultiTransform));
        foreach (Object obj in allTransform) {
            UtilsMultiTransform trans = obj as UtilsMultiTransform;
            trans.TweenTo(name, callback, userData, delay, ease, duration);
        }
    }

    /// <summary>
    /// The callback and data are copied and the fields cleared before invoking, so a callback that
    /// starts a new tween installs its own callback without it being wiped afterwards.
    /// </summary>
    private void TweenFinished(AbstractGoTween tween) {
        SetStateDelegate callback = tweenCallBack;
        object data = tweenCallBackData;
        tweenCallBack = null;
        tweenCallBackData = null;
        this.tween = null;
        if (callback != null) {
            callback(data);
        }
    }

    public static void BroadcastMoveTo(string name, bool includeDisabled = false) {
        Object[] allTransform;
        if (includeDisabled == false) {
            allTransform = Object.FindSceneObjectsOfType(typeof(UtilsMultiTransform));
        }
        else {
            // FindObjectsOfTypeAll also returns instances on inactive objects, which
            // FindSceneObjectsOfType leaves out.
            allTransform = Resources.FindObjectsOfTypeAll(typeof(UtilsMultiTransform));
        }
        foreach (Object obj in allTransform) {
            UtilsMultiTransform trans = obj as UtilsMultiTransform;
            trans.MoveTo(name);
        }
    }
}
