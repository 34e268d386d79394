/*
 * Holds the player's owned dragons, each tying a scene object to its name, habitat record and
 * breeding flag, and counts the ones kept outside parks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AllDragon
{
    public GameObject dragonGameobject;
    public string dragonName;
    public HabitatDragon habitatDragon;
    public bool isBreeding;
}
public class AllDragons : MonoBehaviour
{
    public List<AllDragon> allDragons = new List<AllDragon>();

    public int AvailableDragonsCount()
    {
        int dragonsCount = 0;
        foreach (var dragon in allDragons)
        {
            // A dragon counts only when its parent object's name lacks "Park".
            if (!dragon.dragonGameobject.transform.parent.name.Contains("Park"))
            {
                dragonsCount++;
            }
        }
        return dragonsCount;
    }
}
