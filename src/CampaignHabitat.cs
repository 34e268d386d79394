/*
 * Serializable pair of a habitat prefab and an int firstLevel, set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CampaignHabitat
{
    public GameObject prefab;
    public int firstLevel;
}
