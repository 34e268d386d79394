using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texts by key, read once from Resources/localization.json (a LocalizationData) next to the
/// game. A key that the file lacks gives the key itself.
/// </summary>
public class LocalizationManager
{
    public static LocalizationManager instance = new LocalizationManager();

    private Dictionary<string, string> localizedText = new Dictionary<string, string>();

    private LocalizationManager()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "localization.json");
        LocalizationData data = JsonUtility.FromJson<LocalizationData>(File.ReadAllText(path));
        foreach (LocalizationItem item in data.items)
        {
            localizedText[item.key] = item.value;
        }
    }

    public static string GetLocalizedString(string key)
    {
        return instance.GetLocalizedValue(key);
    }

    public string GetLocalizedValue(string key)
    {
        string value;
        return localizedText.TryGetValue(key, out value) ? value : key;
    }
}
