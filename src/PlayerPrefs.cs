/*
 * Shadows Unity's PlayerPrefs with a same-named global class that stores ints and strings through
 * AdvancedPrefs. Reads fall back to Unity's PlayerPrefs only when the key exists there and not in
 * AdvancedPrefs, so values saved before the switch still load. Writes go only to AdvancedPrefs.
 */
using UnityEngine;
using VelvilorEngine.Prefs;

public class PlayerPrefs
{
    // Prefs int extension

    public static void SetInt(string key, int value)
    {
        AdvancedPrefs.SetInt(key, value);
    }

    public static int GetInt(string key)
    {
        // For data migration from PlayerPrefs
        if (UnityEngine.PlayerPrefs.HasKey(key) && !AdvancedPrefs.HasInt(key))
        {
            return UnityEngine.PlayerPrefs.GetInt(key);
        }
        return AdvancedPrefs.GetInt(key);
    }

    // Prefs string extension

    public static void SetString(string key, string value)
    {
        AdvancedPrefs.SetString(key, value);
    }

    public static string GetString(string key)
    {
        // For data migration from PlayerPrefs
        if (UnityEngine.PlayerPrefs.HasKey(key) && !AdvancedPrefs.HasString(key))
        {
            return UnityEngine.PlayerPrefs.GetString(key);
        }
        return AdvancedPrefs.GetString(key);
    }
}
