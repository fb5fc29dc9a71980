/*
 * Extracts a numeric OS version from SystemInfo.operatingSystem and caches it once a positive
 * value is found. The string is split on spaces and parentheses and scanned from the last segment
 * back to the second, keeping major.minor of the first segment that parses. For example, "iPhone
 * OS 6.1.3" yields 6.1. If nothing parses, it returns -1 and tries again on the next call.
 */
using System;
using UnityEngine;

public class UtilsOsVersion {
    static float version = -1;
    public static float GetVersion() {
        if (version > 0) {
            return version;
        }
        string operatingSystem = SystemInfo.operatingSystem;
        String [] segments = operatingSystem.Split( new char [] { ' ', '(', ')'} );
        for (int i = segments.Length - 1; i > 0; --i) {
            String [] verSplit = segments[i].Split(new char [] { '.' });
            string verString = verSplit[0];
            if (verSplit.Length > 1) {
                verString += "."+verSplit[1];
            }
            float parsedVersion;
            if (float.TryParse( verString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedVersion )) {
                if (parsedVersion > 0) {
                    Debug.Log("Os Version = "+parsedVersion);
                    version = parsedVersion;
                    return version;
                }
            }
        }
        return version;
    }
}
