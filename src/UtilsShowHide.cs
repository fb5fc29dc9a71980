/*
 * Deactivates GameObjects under a root and records which ones it turned off, so Show reactivates
 * exactly those and IsHidden reports whether such a list is pending. Objects that are already
 * inactive are skipped. Children that carry their own UtilsShowHide are left active.
 */
using UnityEngine;
using System.Collections.Generic;

public class UtilsShowHide : MonoBehaviour {
    public bool startHidden = false;

    /// <summary>
    /// Sets the layer on root and, recursively, on every descendant.
    /// </summary>
    public static void MoveToLayer(Transform root, int layer) {
        root.gameObject.layer = layer;
        foreach (Transform child in root) {
            MoveToLayer(child, layer);
        }
    }

    void Awake() {
        if (startHidden) {
            // Hides the children but leaves this object active.
            Hide(false);
        }
    }

    /// <summary>
    /// Hiding again before Show adds to the list, so Show still reactivates what the first call
    /// deactivated.
    /// </summary>
    private void InitList() {
        if (reenableList == null) {
            reenableList = new List<GameObject>();
        }
    }

    public void Hide(GameObject parent, bool includeParent) {
        InitList();
        if (includeParent) {
            RecursivelyDisable(parent.transform, true);
        }
        else {
            for (int i = 0; i < parent.transform.GetChildCount(); ++i) {
                RecursivelyDisable(parent.transform.GetChild(i), false);
            }
        }
    }
    public void Hide(bool includeThis) {
        Hide(gameObject, includeThis);
    }

    public void Hide(List<GameObject> gameObjects) {
        InitList();
        foreach (GameObject go in gameObjects) {
            RecursivelyDisable(go.transform, false);
        }
    }

    /// <summary>
    /// Handles only the given object. Its descendants go inactive along with it rather than being
    /// visited one by one. An attached UtilsLoadScene has LoadLevel called before the object is
    /// deactivated, even when the object itself is kept active.
    /// </summary>
    private void RecursivelyDisable(Transform trans, bool includeShowHide) {
        GameObject go = trans.gameObject;
        UtilsLoadScene sceneLoader = null;
        UtilsShowHide showHide = null;
        if (go.active) {
            sceneLoader = go.GetComponent<UtilsLoadScene>();
            if (sceneLoader) {
                sceneLoader.LoadLevel();
            }
            if (!includeShowHide) {
                showHide = go.GetComponent<UtilsShowHide>();
            }
            if (showHide == null) {
                go.SetActive(false);
                reenableList.Add(go);
            }
        }
    }

    public void Show() {
        if (reenableList == null) {
            return;
        }
        // Destroyed objects compare false and are skipped. Clearing the list afterwards makes
        // IsHidden false.
        foreach (GameObject go in reenableList) {
            if (go) {
                go.active = true;
            }
        }
        reenableList = null;
    }

    public bool IsHidden {
        get {
            return (reenableList != null);
        }
    }

    private List<GameObject> reenableList;
}
