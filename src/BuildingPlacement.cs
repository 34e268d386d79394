/*
 * Buys and places new buildings. InstantiateBuilding finds the shop entry by name and counts how
 * many copies are unlocked in LevelsManager. It checks the build limit, the unlock count and coins
 * or gems, then spawns the prefab over the first free slot in bounds and opens the build canvas.
 * Update moves that pending building over hovered empty slots. PlaceBuilding commits it: it
 * parents it to the slot, sets a build time scaled by the selected builder dragon and charges the
 * cost, then updates achievements and prefs and schedules a notification. DeleteBuilding cancels.
 * The private fields carry the pending purchase between these calls.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

/// <summary>
/// Shop entry; identificationName doubles as the GameObject tag used to count copies already built.
/// </summary>
[System.Serializable]
public class Building
{
    public GameObject prefab;
    public string identificationName;
    public Sprite icon;
    public int buildLimit;
    public int cost;
    public bool costInGems;
}

public class BuildingPlacement : MonoBehaviour
{
    public List<Building> allBuildsType;

    /// <summary>
    /// The prefab, limit, cost and currency are stored by InstantiateBuilding and read back by
    /// PlaceBuilding.
    /// </summary>
    GameObject buildingToInstantiate;

    GameObject instantiedBuilding;
    private GameObject[] allSlots;
    private GameObject slot;
    private GameObject[] existingBuildings;

    public FloatingText floatingText;
    public LevelsManager levelsManager;
    public SoundsManager soundsManager;

    public GameObject shopButton;
    public GameObject buildingsCanvas;
    public GameObject habitatsCanvas;
    public GameObject decorationsCanvas;
    public GameObject buildCanvas;
    public GameObject specialOfferCanvas;

    TouchCamera camera;

    public bool instantied;

    Ray ray;
    RaycastHit hit;

    int buildLimit;
    /// <summary>
    /// Accumulates across the level loop and is reset to 0 at the end of every InstantiateBuilding
    /// call.
    /// </summary>
    int unlockedQuantity;
    int buildingCost;
    bool costInGems;
    int tutorial;

    void Start()
    {
        allSlots = GameObject.FindGameObjectsWithTag("Slot");
        camera = Camera.main.GetComponent<TouchCamera>();
    }

    void Update()
    {
        if (instantied)
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit, 100000f) && !EventSystem.current.IsPointerOverGameObject(0))
            {
                if (hit.transform.CompareTag("Slot") && hit.transform.GetComponentInChildren<IsABuilding>() == null)
                {
                    Vector3 slotPosition = hit.transform.position;
                    instantiedBuilding.transform.position = new Vector3(slotPosition.x, 5, slotPosition.z);
                    slot = hit.transform.gameObject;
                }     
            }
        }
    }

    public void InstantiateBuilding(string buildingToBuild)
    {
        foreach(Building thisBuilding in allBuildsType)
        {
            if(thisBuilding.identificationName == buildingToBuild)
            {
                buildingToInstantiate = thisBuilding.prefab;
                buildLimit = thisBuilding.buildLimit;
                buildingCost = thisBuilding.cost;
                costInGems = thisBuilding.costInGems;
                // Existing copies are found by the tag equal to identificationName.
                existingBuildings = GameObject.FindGameObjectsWithTag(thisBuilding.identificationName);

                foreach (Level thisLevel in levelsManager.allLevels)
                {
                    foreach (Unlock thisU in thisLevel.whatToUnlock)
                    {
                        // Unlock names are compared with spaces removed, so "Gems Extractor"
                        // matches "GemsExtractor". Each unlocked level entry adds one allowed
                        // copy.
                        if (thisU.name.Replace(" ", "") == thisBuilding.identificationName)
                        {
                            if (thisU.unlocked)
                                unlockedQuantity++;
                        }
                        // For these six decorations the unlocked count is forced to the build
                        // limit, so only buildLimit restricts them.
                        if (thisBuilding.identificationName == "Path" || thisBuilding.identificationName == "Pine" || thisBuilding.identificationName == "Fountain" 
                         || thisBuilding.identificationName == "Rose" || thisBuilding.identificationName == "DragonStatue" || thisBuilding.identificationName == "FlowersBush")
                        {
                            unlockedQuantity = thisBuilding.buildLimit;
                        }
                    }
                }

                break;
            }
        }
        // Checks run in order: limit, then unlocks, then funds. For example, limit 3, 2 unlocked
        // and 2 built fails with "Building not unlocked".
        if (existingBuildings.Length < buildLimit)
        {
            if(existingBuildings.Length < unlockedQuantity)
            {
                if ((Money.MoneyManager.HasMoney(buildingCost) && !costInGems) || (costInGems && Money.MoneyManager.HasCustomMoney("Gems", buildingCost)))
                {
                    allSlots = GameObject.FindGameObjectsWithTag("Slot");

                    for (int i = 0; i < allSlots.Length; i++)
                    {
                        // A free slot has no children and lies with z between -200 and 200 and x
                        // above -200; the first such slot in tag-search order is used.
                        if (allSlots[i].transform.childCount == 0 && allSlots[i].transform.position.z > -200 && allSlots[i].transform.position.x > -200 && allSlots[i].transform.position.z < 200)
                        {
                            instantiedBuilding = Instantiate(buildingToInstantiate);
                            instantied = true;
                            slot = allSlots[i];

                            Vector3 slotPosition = allSlots[i].transform.position;
                            instantiedBuilding.transform.position = new Vector3(slotPosition.x, 5, slotPosition.z);
                            buildCanvas.SetActive(true);
                            buildingsCanvas.GetComponent<CanvasAnimator>().Close();
                            habitatsCanvas.GetComponent<CanvasAnimator>().Close();
                            decorationsCanvas.GetComponent<CanvasAnimator>().Close();
                            break;
                        }
                    }

                    // The camera is locked even when no slot was found; Deactivate then unlocks it
                    // again.
                    camera.canMove = false;

                    if (!instantied)
                    {
                        floatingText.Create("No more space available!");
                        Deactivate();
                    }
                }
                else
                {
                    if (!costInGems)
                        floatingText.Create("Not enough coins");
                    else
                      floatingText.Create(LocalizationManager.GetLocalizedString("no_gems"));

                    Deactivate();
                }
            }
            else
            {
                floatingText.Create("Building not unlocked");
                if(buildingToBuild == "ChickenHabitat")
                    specialOfferCanvas.SetActive(true);
                Deactivate();
            }
        }
        else
        {
            floatingText.Create("Limit reached!");
            Deactivate();
        }
        unlockedQuantity = 0;
    }

    public void PlaceBuilding()
    {
        // During the tutorial (FirstTime 0) only the slot chosen by the tutorial manager is
        // accepted; otherwise the canvas stays open and nothing is placed.
        if(PlayerPrefs.GetInt("FirstTime") == 0 && slot.transform != All.tutorialManager.buildingsSlots[All.tutorialManager.correctSlot])
        {
            buildCanvas.SetActive(true);
            return;
        }

        instantied = false;
        instantiedBuilding.transform.parent = slot.transform;

        IsABuilding thisBuilding = instantiedBuilding.GetComponent<IsABuilding>();
        thisBuilding.isBuilding = true;
        // The count includes the building just placed, so more than 1 means another copy exists,
        // and only the first copy uses firstBuildingTimeInMinutes.
        if (GameObject.FindGameObjectsWithTag(instantiedBuilding.transform.tag).Length > 1)
        {
            thisBuilding.remainingTime = thisBuilding.buildingTimeInMinutes;
        }
        else
        {
            thisBuilding.remainingTime = thisBuilding.firstBuildingTimeInMinutes;
        }

        // Build minutes are multiplied by the selected builder dragon's buildingSpeed and floored,
        // for example 30 × 0.5 = 15.
        thisBuilding.remainingTime = Mathf.FloorToInt(thisBuilding.remainingTime * FindObjectOfType<BuilderDragonsManager>().builderDragons[FindObjectOfType<BuilderDragonsManager>().selected].buildingSpeed);
        thisBuilding.SetScaffolding();
        if(!costInGems)
        {
            // Funds were only checked in InstantiateBuilding; they are taken here, so cancelling
            // through DeleteBuilding costs nothing.
            Money.MoneyManager.RemoveMoney(buildingCost);
            Money.MoneyManager.SaveMoney();
        }
        else
        {
            Money.MoneyManager.RemoveCustomMoney("Gems", buildingCost);
            Money.MoneyManager.SaveCustomMoney("Gems");
        }

        if(instantiedBuilding.transform.tag == "Farm")
        {
            PlayGamesManager.IncrementAchievement("FARM_ACHIEVEMENT_ID");
        }
        if (instantiedBuilding.transform.tag == "GemsExtractor")
        {
            PlayGamesManager.IncrementAchievement("GEMS_EXTRACTOR_ACHIEVEMENT_ID");
        }
        if (instantiedBuilding.transform.tag == "ResearchFacility")
        {
            FindObjectOfType<AltarManager>().DisableEffect();
        }
        if (instantiedBuilding.transform.tag == "BattleStatue")
        {
            // A BattleStatue costs 5000 BattlePoints from prefs and is marked permanent in the
            // battle shop.
            PlayerPrefs.SetInt("BattlePoints", PlayerPrefs.GetInt("BattlePoints") - 5000);
            PlayerPrefs.SetInt("BattleStatue", 1);
            FindObjectOfType<BattleShopManager>().SetPermanent();
        }
        if (instantiedBuilding.transform.tag == "VendingMachine")
        {
            PlayerPrefs.SetInt("VendingMachine", 0);
            PlayerPrefs.SetInt("VMUnlocked", 1);
        }

        IsABuilding[] allBuildings = FindObjectsOfType<IsABuilding>();
        List<string> buildingsTags = new List<string>();
        foreach(IsABuilding thisB in allBuildings)
        {
            buildingsTags.Add(thisB.transform.tag);
        }
        // The decorations achievement unlocks once every one of the six decoration tags exists in
        // the scene.
        if(buildingsTags.Contains("Path") && buildingsTags.Contains("Pine") && buildingsTags.Contains("DragonStatue") && buildingsTags.Contains("Rose") 
            && buildingsTags.Contains("Fountain") && buildingsTags.Contains("FlowersBush"))
        {
             PlayGamesManager.UnlockAchievement("DECORATIONS_ACHIEVEMENT_ID");
        }

        // Skipped during the tutorial and for decorations. remainingTime is in minutes, so it is
        // multiplied by 60 to get the notification delay in seconds.
        if (PlayerPrefs.GetInt("FirstTime") != 0 && !decorationsList.Contains(instantiedBuilding.transform.tag))
        {
            // Inserts a space between a lowercase and an uppercase letter, so "GemsExtractor"
            // becomes "Gems Extractor".
            string readableBuilding = Regex.Replace(instantiedBuilding.transform.tag, "([a-z])([A-Z])", "$1 $2");
            thisBuilding.notificationIdentifier = NotificationManager.SendNotification("Dragon Builder", "A " + readableBuilding + " has been built 🔨", System.DateTime.UtcNow.AddSeconds(thisBuilding.remainingTime * 60));
        }

        soundsManager.PlayEffect("building");

        shopButton.SetActive(true);
        if(PlayerPrefs.GetInt("FirstTime") == 0)
        {
            shopButton.transform.Find("ShopButton").gameObject.SetActive(false);
        }
        camera.canMove = true;
        buildCanvas.SetActive(false);
    }

    /// <summary>
    /// Tags that get no completion notification; the same six names are special-cased in
    /// InstantiateBuilding.
    /// </summary>
    string[] decorationsList = new string[] { "Path", "Pine", "Fountain", "Rose", "DragonStatue", "FlowersBush" };

    /// <summary>
    /// Cancels the pending purchase by destroying the preview; no money is charged.
    /// </summary>
    public void DeleteBuilding()
    {
        instantied = false;
        Destroy(instantiedBuilding);
        shopButton.SetActive(true);
        camera.canMove = true;
    }

    /// <summary>
    /// Closes the build canvas and returns camera control; it leaves any spawned building in place.
    /// </summary>
    void Deactivate()
    {
        buildCanvas.SetActive(false);
        camera.canMove = true;
    }
}
