/*
 * Serializable data for the dragons kept in a habitat and for a habitat's saved state, including
 * its space, dragons, stored money and lastTime for catching up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class HabitatDragon
{
    public string name;
    public bool isBreeding;
    public int earning;
    public int sellValue;
    public int spawnPos;
    public float remaingGrowingTime;
    /// <summary>
    /// "none" marks a dragon with no scheduled notification.
    /// </summary>
    public string notificationIdentifier = "none";
}

[System.Serializable]
public class HabitatSaves
{
    public int space;
    public string habitatName;
    public List<HabitatDragon> allDragons = new List<HabitatDragon>();
    public float currentMoney;
    public DateTime lastTime;
}
