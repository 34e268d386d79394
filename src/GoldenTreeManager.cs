/*
 * Places a single golden tree on a random free GoldenTreeSlot and puts dragon eggs on it. The
 * GoldenTree pref is set to 1 just before the tree spawns, which blocks every later spawn attempt.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoldenTreeManager : MonoBehaviour
{
    public GameObject goldenTreePrefab, breedingCavePrefab;
    public void CanSpawnGoldenTree(bool instantSpawn){
        // The | operator binds tighter than &&, so instantSpawn only skips the 1-in-40 roll
        // (Range(1, 41) yields 1 to 40). A saved GoldenTree flag still blocks the spawn, and the
        // roll is made even when instantSpawn is true.
        if(PlayerPrefs.GetInt("GoldenTree") == 0 && Random.Range(1, 41) == 33 | instantSpawn){
            GoldenTreeSlot[] slots = FindObjectsOfType<GoldenTreeSlot>();
            List<Transform> emptySlots = new List<Transform>();
            Transform chosenSlot = null;
            foreach (GoldenTreeSlot slot in slots){
                // A slot counts as free when it has no children.
                if(slot.transform.childCount == 0){
                    emptySlots.Add(slot.transform);
                }
            }
            // With no free slot nothing is saved, so a later call can try again.
            if(emptySlots.Count != 0){
                chosenSlot = emptySlots[Random.Range(0, emptySlots.Count)];
                PlayerPrefs.SetInt("GoldenTree", 1);
                PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_GOLDEN_TREE");
                SpawnGoldenTree(chosenSlot);
            }
        }
    }
    public GameObject SpawnGoldenTree(Transform slot){
        return Instantiate(goldenTreePrefab, slot);
    }
    /// <summary>
    /// Returns null when no egg type matches eggName; with several matches the last one is used. An
    /// object tagged GoldenTree must exist.
    /// </summary>
    public GameObject SpawnEgg(string eggName, bool firstTime){
        GameObject eggPrefab = null;
        GameObject egg = null;
        foreach (EggType eggType in breedingCavePrefab.GetComponent<BreedingCaveIdentifier>().eggsType){
            if(eggType.dragonName == eggName){
                eggPrefab = eggType.eggPrefab;
            }
        }
        if(eggPrefab != null){
            GameObject goldenTree = GameObject.FindGameObjectWithTag("GoldenTree");
            egg = Instantiate(eggPrefab, goldenTree.transform);
            egg.transform.localPosition = goldenTree.GetComponent<GoldenTreeIdentifier>().eggRelativePosition;
            goldenTree.GetComponent<GoldenTreeIdentifier>().egg = eggName;
            // durationOfGoldification is multiplied by 3600, so a value of 2 gives 7200 seconds.
            // Calls with firstTime false leave remainingTime unchanged.
            if(firstTime){
                goldenTree.GetComponent<GoldenTreeIdentifier>().remainingTime = goldenTree.GetComponent<GoldenTreeIdentifier>().durationOfGoldification * 60f * 60f;
            }
        }
        return egg;       
    }
}
