/*
 * Runs a breeding cave from pairing to egg. On load it either re-creates a saved egg or subtracts
 * the real time elapsed since lastTime from the egg timer. While breeding, Update picks the
 * parents' egg entries once, and FixedUpdate counts down both a heart effect timer and the egg
 * timer. SpawnEgg chooses the egg whose type pair matches the two parents, falls back to a random
 * parent, and on a BananaSlot parent can override the result. The flags isBreeding,
 * startedBreeding and eggSpawned decide which phase runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persisted cave state; lastTime is read together with eggTimer to catch up on time spent away.
/// </summary>
[System.Serializable]
public class BreedingCaveSaves
{
    public List<BreedingDragon> allBreedingDragons;
    public bool isBreeding;
    public bool eggSpawned;
    public float eggTimer;
    public DateTime lastTime;
    public string eggName;
}

[System.Serializable]
public class BreedingDragon
{
    public string name;
    public HabitatDragon originalDragon;
}

[System.Serializable]
public class EggType
{
    public string dragonName;
    public string[] types;
    public GameObject eggPrefab;
    public int breedingTime;
}

public class BreedingCaveIdentifier : MonoBehaviour
{
    /// <summary>
    /// Seconds between heart effects; timer is reset to this after each heart.
    /// </summary>
    float time = 5;
    
    public List<BreedingDragon> allBreedingDragons;
    public List<EggType> eggsType;

    [HideInInspector] public GameObject firstOriginalHabitat;
    [HideInInspector] public GameObject secondOriginalHabitat;

    public Vector3[] spawnPos;
    public GameObject hearthPrefab;
    public bool isBreeding;
    public bool startedBreeding;
    public bool eggSpawned;

    float timer;
    [HideInInspector] public float eggTime;
    [HideInInspector] public float eggTimer;

    /// <summary>
    /// Filled by SelectEggs with one entry per parent whose name matches an EggType's dragonName,
    /// in parent order.
    /// </summary>
    [HideInInspector] public List<EggType> eggsDragons;

    Vector3 constantEggSpawnPosition = new Vector3(2.8f, -2.8f, 2.8f);
    public DateTime lastTime;
    public string eggName;
    private void Start()
    {

        timer = time;

        if (eggSpawned)
        {
            foreach (EggType ET in eggsType)
            {
                if (eggName == ET.dragonName)
                {
                    GameObject instantiedEgg = Instantiate(ET.eggPrefab, transform);
                    instantiedEgg.transform.localPosition = constantEggSpawnPosition;
                    break;
                }
            }

        }

        if (isBreeding && !eggSpawned)
        {
            // Math.Abs makes the elapsed time positive whichever date is later. For example,
            // eggTimer 600 with 900 seconds elapsed gives -300, so the egg spawns at once.
            double secondsFromLastTime = Math.Abs((lastTime - DateTime.UtcNow).TotalSeconds);
            eggTimer -= (float)secondsFromLastTime;

            if (eggTimer <= 0)
            {
                SpawnEgg();
            }
        }
    }

    void Update()
    {
        // startedBreeding stops SelectEggs from running again every frame, and FixedUpdate only
        // counts down once it is set.
        if (isBreeding && !startedBreeding && !eggSpawned)
        {
            SelectEggs();
        }
    }
    void FixedUpdate()
    {
        if (isBreeding && startedBreeding && !eggSpawned)
        {
            timer -= Time.fixedDeltaTime;
            eggTimer -= Time.fixedDeltaTime;

            // A heart appears 3.5 units above the cave every time seconds while breeding.
            if (timer <= 0)
            {
                GameObject instantiedHearth = Instantiate(hearthPrefab, transform);
                instantiedHearth.transform.localPosition = new Vector3(0f, 3.5f, 0f);
                timer = time;
            }

            if (eggTimer <= 0)
            {
                SpawnEgg();
            }
        }
    }

    void SelectEggs()
    {
        eggsDragons = new List<EggType>();
        foreach (BreedingDragon BD in allBreedingDragons)
        {
            foreach (EggType ET in eggsType)
            {
                if (BD.name == ET.dragonName)
                {
                    eggsDragons.Add(ET);
                }
            }
        }

        startedBreeding = true;
    }

    public void SpawnEgg()
    {
        SelectEggs();
        eggSpawned = true;
        // Needs at least two selected entries. Removing " Dragon" lets parent names be compared
        // with the bare names in EggType.types.
        string currentDragon1 = eggsDragons[0].dragonName.Replace(" Dragon", "");
        string currentDragon2 = eggsDragons[1].dragonName.Replace(" Dragon", "");

        bool breeded = false;
        GameObject eggPrefab = null;
        foreach (EggType ET in eggsType)
        {
            // The pair is matched in either order, so parents A+B and B+A find the same egg.
            if ((ET.types[0] == currentDragon1 && ET.types[1] == currentDragon2) || (ET.types[0] == currentDragon2 && ET.types[1] == currentDragon1))
            {
                eggPrefab = ET.eggPrefab;
                eggName = ET.dragonName;
                breeded = true;
                break;
            }
        }
        if (!breeded)
        {
            // The integer Random.Range excludes its upper bound, so winner is 0 or 1.
            int winner = UnityEngine.Random.Range(0, 2);
            eggPrefab = eggsDragons[winner].eggPrefab;
            eggName = eggsDragons[winner].dragonName;
        }

        if (transform.parent.GetComponent<BananaSlot>() != null)
        {
            // Random.Range(1,11) yields 1 to 10, so the check for 5 passes 1 time in 10, and only
            // while the "Banana" pref is not 1.
            if (PlayerPrefs.GetInt("Banana") != 1 && UnityEngine.Random.Range(1,11) == 5)
            {
                foreach(EggType eT in eggsType)
                {
                    if(eT.dragonName == "Banana Dragon")
                    {
                        eggPrefab = eT.eggPrefab;
                        eggName = eT.dragonName;
                        transform.parent.GetComponent<BananaSlot>().BananaDragonCreated();
                        break;
                    }
                }
            }
        }


        GameObject instantiedEgg = Instantiate(eggPrefab, transform);
        instantiedEgg.transform.localPosition = constantEggSpawnPosition;
    }
}
