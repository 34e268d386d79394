/*
 * At scene start, plays the altar particle effect and enables its collider if every habitat
 * building type is already placed in the scene. DisableEffect stops the effect and stores a flag
 * so later loads skip the check.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AltarManager : MonoBehaviour
{
    public ParticleSystem altarEffect;

    void Start ()
    {
        // DisableEffect writes 1 here; an unset key reads as 0, so the check runs until then.
        if (PlayerPrefs.GetInt("ResearchFacility") == 0)
        {
            List<HabitatIdentifier> all = FindObjectsOfType<HabitatIdentifier>().ToList();
            List<string> allOwnHabitats = new List<string>();

            // Spaces are removed so a placed name such as "Fire Habitat" matches the
            // identification name FireHabitat.
            allOwnHabitats = all.Select(x => x.habitatName.Replace(" ", "")).ToList();

            var buildings = All.buildingPlacement.allBuildsType.Select(x => x.identificationName).ToList();
            var habitats = buildings.Where(x => x.Contains("Habitat")).ToList();

            // All() is true for an empty list, so with no habitat building types the effect still
            // starts.
            if (habitats.All(x => allOwnHabitats.Contains(x)))
            {
                altarEffect.Play();
                altarEffect.GetComponent<BoxCollider>().enabled = true;
                PlayerPrefs.SetInt("FirstTime", 1);
            }
        }
    }

    public void DisableEffect ()
    {
        altarEffect.Stop();
        altarEffect.GetComponent<BoxCollider>().enabled = false;
        PlayerPrefs.SetInt("ResearchFacility", 1);
    }
}
