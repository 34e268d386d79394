/*
 * Serializable containers for a named file and its array of key and value pairs.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationData
{
    public string fileName;
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
