/*
 * Keeps one live instance per singleton name in a static dictionary. Awake destroys any object
 * whose name is already registered. OnDestroy removes the entry only when it belongs to this
 * instance, so a destroyed duplicate leaves the original registered. Renaming through
 * SingletonName re-keys the entry and renames the GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class UtilsPrefabSingleton : MonoBehaviour {
    public static Dictionary<string, UtilsPrefabSingleton> instances = new Dictionary<string, UtilsPrefabSingleton>();
   
    [ExposeProperty()]
    public string SingletonName {
        get {
            return singletonName;
        }
        set {
            if (value != singletonName){
                if (instances.ContainsKey(singletonName) && instances[singletonName] == this) {
                    instances.Remove(singletonName);
                }
                singletonName = value;
                // Add throws if another instance already holds the new name.
                instances.Add(singletonName, this);
                name = singletonName;
            }
        }
    }

    [SerializeField()]
    [HideInInspector()]
    private string singletonName = string.Empty;
    
    void OnEnable() {
    }

    void Awake() {
        if (instances.ContainsKey(singletonName)) {
            DestroyImmediate(gameObject);
        }
        else {
            instances.Add(singletonName, this);
        }
    }

    void OnDestroy() {
        if (instances[singletonName] == this) {
            instances.Remove(singletonName);
        }
    }
}
