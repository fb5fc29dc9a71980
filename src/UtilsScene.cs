/*
 * Tracks loaded scene roots in a static dictionary keyed by the upper-cased GameObject name, and
 * runs callbacks once every scene they wait for has arrived. Each UtilsScene registers itself in
 * Awake and passes its key to CallCallBacks, which strikes that name from every pending request.
 * The pseudo-name ALLLOADED is struck by SendAllLoaded, which Start calls once UtilsLoadScene
 * reports that everything is loaded. Hiding and showing go through an attached UtilsShowHide, and
 * the static message helpers push SendMessage calls down every registered scene hierarchy.
 */
using UnityEngine;

public class UtilsScene : MonoBehaviour {
    
    //=================
    // SceneLoaded
    //=================
    
    public delegate void SceneLoaded(object userData);
    
    /// <summary>
    /// A pending request holds the names still awaited, the delegate and its argument. Remove
    /// cancels the request.
    /// </summary>
    public class SceneLoadedCallBackData
    {
        public SceneLoaded sceneLoadedEvent;
        public System.Collections.Generic.List<string> names;
        public object userData = null;
        public void Remove() {
            RemoveCallWhenLoaded(this);
        }
    }

    /// <summary>
    /// Requests still waiting. An entry is dropped after it fires or through RemoveCallWhenLoaded.
    /// </summary>
    private static System.Collections.Generic.List<SceneLoadedCallBackData> callbacks = new System.Collections.Generic.List<SceneLoadedCallBackData>();
    private static System.Collections.Generic.Dictionary<string, UtilsScene> loadedScenes = new System.Collections.Generic.Dictionary<string, UtilsScene>();
    
    /// <summary>
    /// Hooks that the scene-transition messages below forward to, each receiving the scene
    /// involved.
    /// </summary>
    public static System.Action<UtilsScene> onPreEnter = null;
    public static System.Action<UtilsScene> onBeginLeave = null;
    public static System.Action<UtilsScene> onLeave = null;

    /// <summary>
    /// Each scene is sent OnLoaded at most once, guarded by sentAllLoaded, while ALLLOADED requests
    /// are resolved on every call.
    /// </summary>
    public static void SendAllLoaded() {
        foreach(System.Collections.Generic.KeyValuePair<string, UtilsScene> entry in loadedScenes) {
            UtilsScene scene = entry.Value;
            if (!scene.sentAllLoaded) {
                scene.sentAllLoaded = true;
                scene.gameObject.SendMessage("OnLoaded", SendMessageOptions.DontRequireReceiver);
            }
        }
        CallCallBacks("ALLLOADED");
    }

    public static SceneLoadedCallBackData CallWhenLoaded(string name, SceneLoaded sceneLoadedDelegate) {
        return CallWhenLoaded(name, sceneLoadedDelegate, null);
    }

    public static SceneLoadedCallBackData CallWhenLoaded(string name, SceneLoaded sceneLoadedDelegate, object userData) {
        string[] names = {name};
        return CallWhenLoaded(names, sceneLoadedDelegate, userData);
    }
    
    /// <summary>
    /// Names are upper-cased to match the registry keys. For example, names {"menu", "hud"} with
    /// MENU already registered leave ["HUD"], and the delegate runs when HUD's Awake calls
    /// CallCallBacks("HUD"). If nothing is pending, the delegate runs at once and null is returned,
    /// so a caller may get no handle to Remove.
    /// </summary>
    public static SceneLoadedCallBackData CallWhenLoaded(string[] names, SceneLoaded sceneLoadedDelegate, object userData) {
        System.Collections.Generic.List<string> toCallbackOn = new System.Collections.Generic.List<string>();
        foreach (string sceneName in names) {
            string s = sceneName.ToUpper();
            if (s.CompareTo("ALLLOADED") == 0) {
                if (!UtilsLoadScene.AllLoaded()) {
                    toCallbackOn.Add(s);
                }
            }
            else if (!loadedScenes.ContainsKey(s)) {
                toCallbackOn.Add(s);
            }
        }
        if (toCallbackOn.Count == 0) {
            // all already loaded
            sceneLoadedDelegate(userData);
            return null;
        }
        else {
            SceneLoadedCallBackData data  = new SceneLoadedCallBackData();
            data.names = toCallbackOn;
            data.sceneLoadedEvent = sceneLoadedDelegate;
            data.userData = userData;
            callbacks.Add(data);
            return data;
        } 
    }
    
    public static void RemoveCallWhenLoaded(SceneLoadedCallBackData data) {
        callbacks.Remove(data);
    }
    
    public static bool IsSceneLoaded(string name) {
        name = name.ToUpper();
        return loadedScenes.ContainsKey(name);
    }
    
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a name that is not loaded, so check
    /// IsSceneLoaded first.
    /// </summary>
    public static UtilsScene GetLoadedScene(string name) {
        name = name.ToUpper();
        return loadedScenes[name];
    }
    
    //==============
    // Configuration
    //==============
    
    public bool startDisabled = false;
    
    
    //===========
    // Private Data
    //===========
    private bool sentAllLoaded = false;
    //===========
    // Events
    //===========
    
    void OnDestroy() {
        // This removes the entry under the same upper-cased key that Awake used, and the loader's
        // record of the name, only if the entry is this scene's own.
        string s = name.ToUpper();
        if (loadedScenes.ContainsKey(s) && loadedScenes[s] == this) {
            loadedScenes.Remove(s);
            UtilsLoadScene.Remove(s);
        }
    }
    
    void Awake() {
        
        PhiGame.Init();
        
        // make sure we've got one of these
        showHide = GetComponent<UtilsShowHide>();
        // RecursivelyDisable, RenableRecursivelyDisabledGameObjects and IsRecursiveyDisabled use
        // showHide without null checks, so it must exist before startDisabled is applied.
        if (showHide == null) {
            showHide = gameObject.AddComponent(typeof(UtilsShowHide)) as UtilsShowHide;
        }
        string s = name.ToUpper();
        // A second scene with the same name, ignoring case, is logged and not registered. It still
        // hides itself and fires callbacks under that name.
        if (loadedScenes.ContainsKey(s)) {
            Debug.LogError("UtilsScene loaded more than once '"+name+"'");
        }
        else {
            loadedScenes.Add(s, this);
        }
        if (startDisabled) {
            RecursivelyDisable();
        }
        // This runs after registration so that delegates calling IsSceneLoaded or GetLoadedScene
        // already see this scene.
        CallCallBacks(s);
    }
    
    public static void CallCallBacks(string ourName) {
        // Finished requests are collected here and removed after the loop, because removing from
        // callbacks while enumerating it would throw.
        System.Collections.Generic.List<SceneLoadedCallBackData> called = new System.Collections.Generic.List<SceneLoadedCallBackData>();
        foreach (SceneLoadedCallBackData callback in callbacks) {
            if (callback.names.Contains(ourName)) {
                callback.names.Remove(ourName);
                if (callback.names.Count == 0) {
                    callback.sceneLoadedEvent(callback.userData);
                    called.Add(callback);
                }
            }
        }
        foreach (SceneLoadedCallBackData d in called) {
            RemoveCallWhenLoaded(d);
        }
        called.Clear();
    }
    
    //================
    // Hide and Show
    //================
    
    public void RecursivelyDisable() {
        // Passing false keeps the scene root itself active and deactivates its children.
        showHide.Hide(false);
    }
    
    public void RenableRecursivelyDisabledGameObjects() {
        showHide.Show();
    }

    public bool IsRecursiveyDisabled {
        get {
            return showHide.IsHidden;
        }
    }
    
    //================
    // Message Passing
    //================
    
    void Start() {
        // Whichever scene starts after the loader reports all loaded triggers SendAllLoaded.
        // Scenes that started earlier are covered too, because it walks the whole registry.
        if (UtilsLoadScene.AllLoaded()) {
            SendAllLoaded();
        }
    }
    
    /// <summary>
    /// It has the SceneLoaded signature, so it can be passed to CallWhenLoaded directly.
    /// </summary>
    public void SwitchScene(object userData) {
        Application.LoadLevel(editorSwitchToScene);
    } 
    
    public void OnLoaded() {
    }
    
    public void OnPreEnter() {
        // Children are reactivated before listeners run, so the listeners see the scene shown.
        RenableRecursivelyDisabledGameObjects();
        if (onPreEnter != null) {
            onPreEnter(this);
        }
    }
    
    public void OnBeginLeave() {
        if (onBeginLeave != null) {
            onBeginLeave(this);
        }
    }
    
    public void OnLeave() {
        if (onLeave != null) {
            onLeave(this);
        }
    }
    
    public void OnLeaveCompleted() {
        RecursivelyDisable();
    }
    
    /// <summary>
    /// Sends the message to the object, then recurses depth-first into every child.
    /// </summary>
    static private void SendMessageToObject(GameObject messageObject, string methodName) {
        messageObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < messageObject.transform.GetChildCount(); ++i) {
            SendMessageToObject(messageObject.transform.GetChild(i).gameObject, methodName);
        }
    }
    
    static private void SendMessageToObject(GameObject messageObject, string methodName, SendMessageOptions option) {
        // OR-ing in DontRequireReceiver means a missing handler never raises an error, whatever
        // option is passed.
        messageObject.SendMessage(methodName, option | SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < messageObject.transform.GetChildCount(); ++i) {
            SendMessageToObject(messageObject.transform.GetChild(i).gameObject, methodName, option);
        }
    }
    
    static private void SendMessageToObject(GameObject messageObject, string methodName, object val) {
        messageObject.SendMessage(methodName, val, SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < messageObject.transform.GetChildCount(); ++i) {
            SendMessageToObject(messageObject.transform.GetChild(i).gameObject, methodName, val);
        }
    }
    
    static private void SendMessageToObject(GameObject messageObject, string methodName, object val, SendMessageOptions options) {
        messageObject.SendMessage(methodName, val, options | SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < messageObject.transform.GetChildCount(); ++i) {
            SendMessageToObject(messageObject.transform.GetChild(i).gameObject, methodName, val, options);
        }
    }
    
    public static void BroadcastMessageToAllScenes(string methodName) {
        // Every registered scene root and all of its descendants receive the message.
        foreach (System.Collections.Generic.KeyValuePair<string, UtilsScene> scene in loadedScenes) {
            SendMessageToObject(scene.Value.gameObject, methodName);
        }
    }
    public static void BroadcastMessageToAllScenes(string methodName, SendMessageOptions options) {
        foreach (System.Collections.Generic.KeyValuePair<string, UtilsScene> scene in loadedScenes) {
            SendMessageToObject(scene.Value.gameObject, methodName, options);
        }
    }
    public static void BroadcastMessageToAllScenes(string methodName, object val) {
        foreach (System.Collections.Generic.KeyValuePair<string, UtilsScene> scene in loadedScenes) {
            SendMessageToObject(scene.Value.gameObject, methodName, val);
        }
    }
    public static void BroadcastMessageToAllScenes(string methodName, object val, SendMessageOptions options) {
        foreach (System.Collections.Generic.KeyValuePair<string, UtilsScene> scene in loadedScenes) {
            SendMessageToObject(scene.Value.gameObject, methodName, val, options);
        }
    }

    //--------------------
    // Editor Convenience
    //--------------------
    public bool enableEditorSwitchToScene = false;
    /// <summary>
    /// Level that SwitchScene loads.
    /// </summary>
    public string editorSwitchToScene = string.Empty;

    UtilsShowHide showHide;
}
