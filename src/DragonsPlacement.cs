/*
 * Runs the placement of a bought dragon. InstaniateDragon looks up a type by identificationName,
 * checks it is unlocked, stores its prefab, habitat tag, name, cost and income, and turns on
 * placement mode; Update then raycasts each new click or touch and, on a habitat object with the
 * right tag and free space, calls PlaceDragon. PlaceDragon charges the cost, spawns the prefab in
 * the habitat's first free slot and records it in both the habitat and AllDragons. StopDragon
 * leaves placement mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

[Serializable]
public class Dragon
{
    public GameObject prefab;
    public string identificationName;
    public string habitat;
    public string[] movingHabitats;
    public string name;
    public int cost;
    public int moneyPerMinute;
    public int growingTime;
    public Sprite icon;
    public Sprite eggIcon;
    public string fightingType;
    public int unlocksAtLevel;
}
public class DragonsPlacement : MonoBehaviour
{
    /// <summary>
    /// Catalogue of dragon types; other scripts match on its name and identificationName fields.
    /// </summary>
    public List<Dragon> allDragonsType;

    private GameObject dragonToInstantiate;

    private GameObject dragonObject;
    private GameObject habitatObject;

    private Vector3[] spawnPos;

    private string habitat;
    private string dragonName;
    private int cost;
    private int moneyPerMinute;

    private int pos;
    public FloatingText floatingText;

    public AllDragons allDragons;
    public LevelsManager levelsManager;
    public SoundsManager soundsManager;
    private HabitatIdentifier habitatIdentifier;
    public TouchCamera touchCamera;
    public TutorialManager tutorialManager;
    public GameObject dragonCanvas;
    public GameObject allDragonsCanvas;
    public GameObject shopButton;

    /// <summary>
    /// True while a chosen dragon waits for a habitat to be clicked.
    /// </summary>
    public bool instantied;
    private bool unlocked;

    void Start()
    {
        
    }

    Ray ray;
    RaycastHit hit;

    void Update()
    {
        if (instantied)
        {
            // Only the frame in which a click or single touch starts counts, so holding does not
            // place more dragons; && binds tighter than ||.
            if (Input.GetMouseButtonDown(0) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // IsPointerOverGameObject(0) skips taps that land on UI.
                if (Physics.Raycast(ray, out hit, 100000) && !EventSystem.current.IsPointerOverGameObject(0))
                {
                    habitatIdentifier = hit.transform.gameObject.GetComponent<HabitatIdentifier>();
                    // The hit object's tag must equal the stored habitat string of the chosen
                    // type.
                    if (hit.transform.CompareTag(habitat))
                    {                       
                        if (habitatIdentifier.space < habitatIdentifier.maxSpace)
                        {
                            

                            habitatObject = hit.transform.gameObject;

                            PlaceDragon();

                            // Checked after PlaceDragon, which raises space on success, so a
                            // placement that brings a habitat to three dragons shows the tutorial
                            // limit while FirstTime is 0.
                            if (habitatIdentifier.space == 3 && PlayerPrefs.GetInt("FirstTime") == 0)
                            {
                                tutorialManager.FirstDragonsLimit();
                            }
                        }
                        else
                        {
                            floatingText.Create("No more space available");
                        }
                        
                        
                    }
                    else if (habitatIdentifier == null)
                    {
                        floatingText.Create("Not a habitat");
                    }
                    else
                    {
                        floatingText.Create("Wrong habitat");
                    }
                    
                }
            }
        }
    }

    public void InstaniateDragon(string dragonToPlace)
    {
        foreach (Dragon dragon in allDragonsType)
        {            
            if (dragon.identificationName == dragonToPlace)
            {
                unlocked = false;
                // break leaves only the inner loop, so when several levels list the same name, the
                // last one decides unlocked.
                foreach (Level level in levelsManager.allLevels)
                {
                    foreach (Unlock unlock in level.whatToUnlock)
                    {
                        if(unlock.name == dragon.name)
                        {
                            unlocked = unlock.unlocked;
                            break;
                        }
                    }
                }
                if(unlocked)
                {
                    dragonToInstantiate = dragon.prefab;
                    habitat = dragon.habitat;
                    dragonName = dragon.name;
                    cost = dragon.cost;
                    moneyPerMinute = dragon.moneyPerMinute;
                    instantied = true;
                    floatingText.Create("Select an habitat");
                    dragonCanvas.SetActive(true);
                    allDragonsCanvas.GetComponent<CanvasAnimator>().Close();
                    // Returns at the first unlocked match; a locked match shows its message and
                    // the search goes on.
                    return;
                }
                else
                {
                    floatingText.Create("Dragon not unlocked");
                }
            }
        }
    }

    private void PlaceDragon()
    {
        if (Money.MoneyManager.HasMoney(cost))
        {
            // Nothing is spawned in a habitat still being built.
            if (!habitatObject.GetComponent<IsABuilding>().isBuilding)
            {
                dragonObject = Instantiate(dragonToInstantiate);
                dragonObject.transform.parent = habitatObject.transform;
                // space counts occupants; selling lowers it again.
                habitatIdentifier.space += 1;
                pos = 0;
                bool possiblePos = true;
                // Picks the lowest slot index that no recorded dragon uses, e.g. slots 0 and 2
                // taken gives 1; if every slot is taken, pos stays 0.
                for (int i = 0; i < habitatIdentifier.maxSpace; i++)
                {
                    foreach (var dragon in habitatIdentifier.allDragons)
                    {
                        if (i == dragon.spawnPos)
                        {
                            possiblePos = false;
                        }
                    }

                    if (possiblePos)
                    {
                        pos = i;
                        break;
                    }
                    else
                    {
                        possiblePos = true;
                    }
                }
                dragonObject.transform.localPosition = habitatIdentifier.spawnPos[pos];

                HabitatDragon newHabitatDragon = new HabitatDragon();
                newHabitatDragon.name = dragonName;
                newHabitatDragon.earning = moneyPerMinute;
                // Integer division comes first: a cost of 100 gives 33 * 2 = 66.
                newHabitatDragon.sellValue = (cost / 3) * 2;
                newHabitatDragon.spawnPos = pos;
                newHabitatDragon.remaingGrowingTime = 0;
                habitatIdentifier.allDragons.Add(newHabitatDragon);

                // The same HabitatDragon object is shared by the habitat list and this record, so
                // DragonSelling can remove it from the habitat by reference.
                AllDragon allDragon = new AllDragon();
                allDragon.dragonGameobject = dragonObject;
                allDragon.dragonName = dragonName;
                allDragon.habitatDragon = newHabitatDragon;
                allDragons.allDragons.Add(allDragon);
                FindObjectOfType<DragopediaManager>().UnlockDragon(allDragon.dragonName);

                // Integer range: a yaw of -45 to 44 degrees relative to the habitat.
                int rotationY = UnityEngine.Random.Range(-45, 45);
                dragonObject.transform.localRotation = Quaternion.Euler(0, rotationY, 0);

                // The cost is taken only after the dragon is spawned and recorded, and saved at
                // once.
                Money.MoneyManager.RemoveMoney(cost);
                Money.MoneyManager.SaveMoney();

                string eventName = "dragonBought";
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("Dragon: ", newHabitatDragon.name);
                Analytics.CustomEvent(eventName, parameters);

                PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_ADEPT_DRAGONBREEDER");
                // Counts include the new dragon; 12 and 18 owned dragons unlock further
                // achievements.
                if (allDragons.allDragons.Count >= 12)
                {
                    PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_AFICIONADO_DRAGONBREEDER");
                }
                if (allDragons.allDragons.Count >= 18)
                {
                    PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_ADVENTURER_DRAGONBREEDER");
                }

                soundsManager.PlayEffect("ui");
            }
            else
            {
                floatingText.Create("Habitat is building");
            }
        }
        else
        {
            floatingText.Create("Not enough coins");
        }

    }

    /// <summary>
    /// Ends placement mode; the chosen type's fields stay set until the next InstaniateDragon.
    /// </summary>
    public void StopDragon()
    {
        instantied = false;
        dragonCanvas.SetActive(false);
    }
}
