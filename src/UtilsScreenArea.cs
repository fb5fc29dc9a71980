/*
 * Holds screen and safe-zone sizes with flags to show each.
 */
using UnityEngine;

public class UtilsScreenArea : MonoBehaviour {
    public Vector2 size = new Vector2(2048, 1536);
    public Vector2 safeZone = new Vector2(2048, 1366);

    public bool showScreenSize = true;
    public bool showSafeZone = true;
}
