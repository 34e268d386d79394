/*
 * Holds the index of the chosen builder dragon, loaded from PlayerPrefs at start. SetBuilderDragon
 * only raises it, so passing a lower index changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuilderDragon
{
    public string name;
    public GameObject prefab;
    public float buildingSpeed;
    public Sprite icon;
}

public class BuilderDragonsManager : MonoBehaviour
{
    public int selected;
    public List<BuilderDragon> builderDragons = new List<BuilderDragon>();

    void Start()
    {
        selected = PlayerPrefs.GetInt("BuilderDragon");
    }

    public void SetBuilderDragon (int dragon)
    {
        if (dragon > selected)
        {
            selected = dragon;
            PlayerPrefs.SetInt("BuilderDragon", dragon);
        }
    }
}
