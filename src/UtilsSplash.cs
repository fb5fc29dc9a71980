/*
 * Close is empty, so calling it has no effect.
 */
using UnityEngine;

public static class UtilsSplash {

    public static void Close() {
    }
}
