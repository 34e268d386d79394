/*
 * A serializable spell definition with its cost, production time, unlock level and UI references.
 * Clone is a shallow copy, so copies share the prefab, icon and button objects.
 */
using UnityEngine;

[System.Serializable]
public class Spell : System.ICloneable
{
    public string name;
    public int cost;
    public float productionTime;
    public int unlocksAtLevel;
    public bool autoUnlock;
    public GameObject prefab;
    public Sprite icon;
    public string description;

    [HideInInspector] public GameObject button;
    public GameObject realButton;
    public float remainingTime;

    public object Clone()
    {
        return MemberwiseClone();
    }
}
