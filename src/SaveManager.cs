using FullSerializer;
using VelvilorEngine.Random;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Writes scene buildings, dragons and removed obstacles to a binary file, and rebuilds them from
/// that file at start. Load also may show one random offer.
/// </summary>
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// World positions of obstacles removed by the player; on load, obstacles at these exact
    /// positions are destroyed.
    /// </summary>
    public List<SerializableVector3> obstaclesToDestroy = new List<SerializableVector3>();
    private SavingData dat;

    /// <summary>
    /// Save and Load both append /SaveGame.dat to this fixed directory.
    /// </summary>
    string saveLocation = "data/data/com.valdalix.cuddlydragons/files";

    [Header("Components")]
    public BuildingPlacement buildingPlacement;
    public DragonsPlacement dragonPlacement;
    public DragopediaManager dragopediaManager;
    public AllDragons allDragons;
    public TouchCamera touchCamera;
    public GameObject spinWheel;
    public GameObject specialOfferCanvas;
    public GameObject doubleStackCanvas;
    public GameObject supplyDropsPackCanvas;
    public GameObject goldenPackCanvas;
    public GameObject exitCanvas;
    public GameObject offerButton;
    public GameObject rateUsCanvas;
    public GameObject followRewardCanvas;
    public GameObject bonusGemsCanvas;

    private DateTime lastSpin;

    private bool started = false;

    void Start()
    {
        Load();
        started = true;
    }

    private void OnApplicationQuit()
    {
        // Saving before Load has finished would write a file from a scene that has not been
        // restored yet, replacing the real save.
        if (started)
        {
            Save();
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Saving on pause as well as on quit keeps progress when a paused mobile app is ended
        // without OnApplicationQuit.
        if (pause && started)
        {
            Save();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape also covers the Android back button. The exit prompt is not shown during a
            // connected match.
            if(MultiplayerManager.currentState != MatchState.Connected)
                exitCanvas.SetActive(true);
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    void Save()
    {
        // Nothing is written while FirstTime is 0. File.Create truncates any existing save.
        if(PlayerPrefs.GetInt("FirstTime") != 0)
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(saveLocation + "/SaveGame.dat");
            // A fresh SavingData on every save keeps the lists from gathering entries from the
            // loaded file held in the field. SetData adds to its lists, so they must be non-null
            // on a new instance.
            SavingData dat = new SavingData();
            SetData(dat);
            bf.Serialize(file, dat);
            file.Close();
        }
    }

    void Load()
    {
        // With no save file, nothing is restored and no offer is rolled.
        if (File.Exists(saveLocation + "/SaveGame.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(saveLocation + "/SaveGame.dat", FileMode.Open))
            {
                dat = (SavingData)bf.Deserialize(file);
            }

            // DestroyObstacles reads dat.obstaclesToDestroy, so it must run after dat is assigned.
            // The list then becomes the live field, so obstacles removed in this session are added
            // to the loaded ones and written back on the next save.
            if (dat.obstaclesToDestroy != null)
            {
                DestroyObstacles();
                obstaclesToDestroy = dat.obstaclesToDestroy;
            }
            // The difference is taken as an absolute value, so a clock set back also counts.
            // Example: saved at 10:00 one day and loaded at 12:00 the next gives 26 hours, which
            // is 24 or more.
            if (dat.lastTime != default(DateTime))
            {
                if(Mathf.Abs((float)(dat.lastTime - DateTime.UtcNow).TotalHours) >= 24)
                {
                    FindObjectOfType<GoldenTreeManager>().CanSpawnGoldenTree(false);
                }
            }
            // Caves are spawned before habitats on purpose: SpawnHabitat finds breeding dragons by
            // searching the scene for BreedingCaveIdentifier, so any cave spawned later would
            // leave those dragons without a game object.
            foreach (SavedBreedingCave cave in dat.allBreedingCaves)
            {
                SpawnBreedingCave(cave.identificationName, cave.slotId, cave.identifier, cave.buildingSaves);
            }
            foreach (SavedHabitat habitat in dat.allHabitats)
            {
                SpawnHabitat(habitat.identificationName, habitat.slotId, habitat.identifier, habitat.buildingSaves);
            }
            foreach (SavedFarm farm in dat.allFarms)
            {
                SpawnFarm(farm.identificationName, farm.slotId, farm.identifier, farm.buildingSaves);
            }
            foreach (SavedPark park in dat.allParks)
            {
                SpawnPark(park.identificationName, park.slotId, park.identifier, park.buildingSaves);
            }
            foreach (SavedGemsExtractor gem in dat.allGemsExtractors)
            {
                SpawnGemsExtractor(gem.identificationName, gem.slotId, gem.identifier, gem.buildingSaves);
            }
            // These four lists are checked for null after deserialization. The five lists above,
            // and allDecorations below, are iterated without a check and must be present.
            if(dat.allSpellFactories != null)
            {
                foreach (SavedSpellFactory spell in dat.allSpellFactories)
                {
                    SpawnSpellFactory(spell.identificationName, spell.slotId, spell.identifier, spell.buildingSaves);
                }
            }
            if (dat.allSupplyDropPlatforms != null)
            {
                foreach (SavedSupplyDropPlatform supply in dat.allSupplyDropPlatforms)
                {
                    SpawnSupplyDropPlatform(supply.identificationName, supply.slotId, supply.identifier, supply.buildingSaves);
                }
            }
            if (dat.allTrainingCamps != null)
            {
                foreach (SavedTrainingCamp train in dat.allTrainingCamps)
                {
                    SpawnTrainingCamp(train.identificationName, train.slotId, train.identifier, train.buildingSaves);
                }
            }
            if (dat.allResearchFacilities != null)
            {
                foreach (SavedResearchFacility research in dat.allResearchFacilities)
                {
                    SpawnResearchFacility(research.identificationName, research.slotId, research.identifier, research.buildingSaves);
                }
            }
            // A castle entry is passed on only when it is non-null and not the same object as a
            // new instance.
            if (dat.dragonsUnionCastle != null && dat.dragonsUnionCastle != new SavedDragonsUnionCastle())
            {
                SpawnDragonsUnionCastle(dat.dragonsUnionCastle.slotId, dat.dragonsUnionCastle.identifier);
            }
            if (dat.goldenTree != null && dat.goldenTree != new SavedGoldenTree())
            {
                SpawnGoldenTree(dat.goldenTree.slotId, dat.goldenTree.identifier);
            }
            foreach (SavedDecoration decoration in dat.allDecorations)
            {
                SpawnBuilding(decoration.identificationName, decoration.slotId, decoration.buildingSaves);
            }
            // This runs after every building is spawned, so the supply drop platform checks in
            // cases 6 and 7 see platforms restored from the save. No offer is shown while
            // FirstTime is 0.
            if (SimpleRandom.PercentageRandom(40) && PlayerPrefs.GetInt("FirstTime") != 0)
            {
                switch (SimpleRandom.Random(1, 7))
                {
                    case 1:
                        // PlayerPrefs.GetInt returns 0 for a missing key, so an offer is eligible
                        // until its key is set to something else.
                        if (PlayerPrefs.GetInt("RatingCanvas") == 0)
                        {
                            SetOffer(rateUsCanvas);
                        }
                        break;
                    case 2:
                        if (PlayerPrefs.GetInt("SpecialOfferChicken") == 0)
                        {
                            SetOffer(specialOfferCanvas);
                        }
                        break;
                    case 3:
                        // Invoked by name, so renaming GemsBonus silently stops this bonus.
                        Invoke("GemsBonus", 2.5f);
                        break;
                    case 4:
                        if (PlayerPrefs.GetInt("FollowReward") == 0)
                        {
                            SetOffer(followRewardCanvas);
                        }
                        break;
                    case 5:
                        if (PlayerPrefs.GetInt("DoubleStackOffer") == 0)
                        {
                            SetOffer(doubleStackCanvas);
                        }
                        break;
                    case 6:
                        if(PlayerPrefs.GetInt("SupplyDropsOffer") == 0 && FindObjectOfType<SupplyDropPlatformIdentifier>() != null)
                        {
                            SetOffer(supplyDropsPackCanvas);
                        }
                        break;
                    case 7:
                        if(PlayerPrefs.GetInt("GoldenPackOffer") == 0 && FindObjectOfType<SupplyDropPlatformIdentifier>() != null)
                        {
                            SetOffer(goldenPackCanvas);
                        }
                        break;
                }
            }
        }
    }

    void SetData(SavingData dat)
    {
        // This is the same list reference Load took from the file, so positions from earlier
        // sessions carry forward.
        dat.obstaclesToDestroy = obstaclesToDestroy;
        // All timestamps are taken in UTC so the 24-hour check in Load does not depend on time
        // zone.
        dat.lastTime = DateTime.UtcNow;

        // for every breedingcave parent gameobject find => there is only one child => this child has our saves etc. => save transform parent position as slot position
        foreach (GameObject cave in GameObject.FindGameObjectsWithTag("BreedingCave"))
        {
            if (cave.transform.parent != null)
            {
                SavedBreedingCave savedCave = new SavedBreedingCave();
                savedCave.slotId = cave.transform.parent.position;
                BreedingCaveIdentifier identifier = cave.GetComponent<BreedingCaveIdentifier>();
                BreedingCaveSaves saves = new BreedingCaveSaves();
                saves.allBreedingDragons = identifier.allBreedingDragons;
                saves.isBreeding = identifier.isBreeding;
                saves.eggTimer = identifier.eggTimer;
                saves.eggSpawned = identifier.eggSpawned;
                saves.lastTime = DateTime.UtcNow;
                saves.eggName = identifier.eggName;
                savedCave.identifier = saves;
                savedCave.identificationName = "BreedingCave";

                IsABuilding buildingState = cave.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedCave.buildingSaves = buildingSaves;

                dat.allBreedingCaves.Add(savedCave);
            }
        }

        foreach (HabitatIdentifier habitat in FindObjectsOfType<HabitatIdentifier>())
        {
            if (habitat.gameObject.transform.parent != null)
            {
                SavedHabitat savedHabitat = new SavedHabitat();
                savedHabitat.slotId = habitat.gameObject.transform.parent.position;
                HabitatSaves saves = new HabitatSaves();
                saves.allDragons = habitat.allDragons;
                saves.space = habitat.space;
                saves.habitatName = habitat.habitatName;
                saves.currentMoney = habitat.currentMoney;
                saves.lastTime = DateTime.UtcNow;
                savedHabitat.identifier = saves;
                // The tag is stored as the building name, so a habitat prefab's tag must equal its
                // Building.identificationName for SpawnBuilding to find it. The same holds for
                // decorations.
                savedHabitat.identificationName = habitat.gameObject.transform.tag;

                IsABuilding buildingState = habitat.gameObject.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedHabitat.buildingSaves = buildingSaves;

                dat.allHabitats.Add(savedHabitat);
            }
        }

        foreach (GameObject farm in GameObject.FindGameObjectsWithTag("Farm"))
        {
            if (farm.transform.parent != null)
            {
                SavedFarm savedFarm = new SavedFarm();
                savedFarm.slotId = farm.transform.parent.position;
                FarmIdentifier identifier = farm.GetComponent<FarmIdentifier>();
                FarmSaves saves = new FarmSaves();
                saves.currentMoney = identifier.currentMoney;
                saves.lastTime = DateTime.UtcNow;
                saves.upgraded = identifier.upgradedFarm;
                savedFarm.identifier = saves;
                savedFarm.identificationName = "Farm";

                IsABuilding buildingState = farm.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedFarm.buildingSaves = buildingSaves;

                dat.allFarms.Add(savedFarm);
            }
        }

        foreach (GameObject park in GameObject.FindGameObjectsWithTag("Park"))
        {
            if (park.transform.parent != null)
            {
                SavedPark savedPark = new SavedPark();
                savedPark.slotId = park.transform.parent.position;
                ParkIdentifier identifier = park.GetComponent<ParkIdentifier>();
                ParkSaves saves = new ParkSaves();
                saves.space = identifier.space;
                saves.allDragons = identifier.allDragons;
                saves.lastTime = DateTime.UtcNow;
                savedPark.identifier = saves;
                savedPark.identificationName = "Park";

                IsABuilding buildingState = park.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedPark.buildingSaves = buildingSaves;

                dat.allParks.Add(savedPark);
            }
        }

        foreach (GameObject gem in GameObject.FindGameObjectsWithTag("GemsExtractor"))
        {
            if (gem.transform.parent != null)
            {
                SavedGemsExtractor savedGem = new SavedGemsExtractor();
                savedGem.slotId = gem.transform.parent.position;
                GemsextractorIdentifier identifier = gem.GetComponent<GemsextractorIdentifier>();
                GemsextractorSaves saves = new GemsextractorSaves();
                saves.currentMoney = identifier.currentMoney;
                saves.upgraded = identifier.upgradedGemsExtractor;
                saves.lastTime = DateTime.UtcNow;
                savedGem.identifier = saves;
                savedGem.identificationName = "GemsExtractor";

                IsABuilding buildingState = gem.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedGem.buildingSaves = buildingSaves;

                dat.allGemsExtractors.Add(savedGem);
            }
        }

        foreach (GameObject spell in GameObject.FindGameObjectsWithTag("SpellFactory"))
        {
            if (spell.transform.parent != null)
            {
                SavedSpellFactory savedSpell = new SavedSpellFactory();
                savedSpell.slotId = spell.transform.parent.position;
                SpellFactoryIdentifier identifier = spell.GetComponent<SpellFactoryIdentifier>();
                SpellFactorySaves saves = new SpellFactorySaves();
                // Only each spell's name and remaining time are kept; SpawnSpellFactory rebuilds
                // the rest from the SpellsManager templates.
                foreach (Spell spells in identifier.spellsInProduction)
                {
                    SavedSpell spellSave = new SavedSpell();
                    spellSave.name = spells.name;
                    spellSave.remainingTime = spells.remainingTime;
                    saves.spellsInProduction.Add(spellSave);
                }
                saves.lastTime = DateTime.UtcNow;
                savedSpell.identifier = saves;
                savedSpell.identificationName = "SpellFactory";

                IsABuilding buildingState = spell.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedSpell.buildingSaves = buildingSaves;

                dat.allSpellFactories.Add(savedSpell);
            }
        }

        foreach (GameObject supply in GameObject.FindGameObjectsWithTag("SupplyDropPlatform"))
        {
            if (supply.transform.parent != null)
            {
                SavedSupplyDropPlatform savedSupply = new SavedSupplyDropPlatform();
                savedSupply.slotId = supply.transform.parent.position;
                SupplyDropPlatformIdentifier identifier = supply.GetComponent<SupplyDropPlatformIdentifier>();
                SupplyDropPlatformSaves saves = new SupplyDropPlatformSaves();
                saves.currentSupplyDrop = identifier.currentSupplyDrop;
                saves.lastTime = DateTime.UtcNow;
                saves.inventorySupplyDrops = identifier.inventorySupplyDrops;
                savedSupply.identifier = saves;
                savedSupply.identificationName = "SupplyDropPlatform";

                IsABuilding buildingState = supply.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedSupply.buildingSaves = buildingSaves;

                dat.allSupplyDropPlatforms.Add(savedSupply);
            }
        }

        foreach (GameObject train in GameObject.FindGameObjectsWithTag("TrainingCamp"))
        {
            if (train.transform.parent != null)
            {
                SavedTrainingCamp savedTrain = new SavedTrainingCamp();
                savedTrain.slotId = train.transform.parent.position;
                TrainingCampIdentifier identifier = train.GetComponent<TrainingCampIdentifier>();
                TrainingCampSaves saves = new TrainingCampSaves();
                saves.dragonGettingTrained = identifier.dragonGettingTrained;
                saves.remainingTime = identifier.remainingTime;
                saves.choseInfo = identifier.choseInfo;
                saves.lastTime = DateTime.UtcNow;
                savedTrain.identifier = saves;
                savedTrain.identificationName = "TrainingCamp";

                IsABuilding buildingState = train.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedTrain.buildingSaves = buildingSaves;

                dat.allTrainingCamps.Add(savedTrain);
            }
        }

        foreach (GameObject research in GameObject.FindGameObjectsWithTag("ResearchFacility"))
        {
            if (research.transform.parent != null)
            {
                SavedResearchFacility savedResearch = new SavedResearchFacility();
                savedResearch.slotId = research.transform.parent.position;
                ResearchFacilityIdentfier identifier = research.GetComponent<ResearchFacilityIdentfier>();
                ResearchFacilitySaves saves = new ResearchFacilitySaves();
                saves.remainingTime = identifier.remainingTime;
                saves.selectedResearch = identifier.selectedResearch;
                saves.lastTime = DateTime.UtcNow;
                savedResearch.identifier = saves;
                savedResearch.identificationName = "ResearchFacility";

                IsABuilding buildingState = research.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedResearch.buildingSaves = buildingSaves;

                dat.allResearchFacilities.Add(savedResearch);
            }
        }

        GameObject castle = GameObject.Find("DragonsUnionCastle");
        if (castle != null)
        {
            SavedDragonsUnionCastle savedCastle = new SavedDragonsUnionCastle();
            // This assumes the castle is parented to a slot. When the castle is absent, a default
            // entry with rebuilt false is still saved.
            savedCastle.slotId = castle.transform.parent.position;
            DragonsUnionCastleSaves saves = new DragonsUnionCastleSaves();
            saves.rebuilt = castle.GetComponent<DragonsUnionCastleIdentifer>().rebuilt;

            savedCastle.identifier = saves;
            dat.dragonsUnionCastle = savedCastle;
        }
        else
        {
            SavedDragonsUnionCastle savedCastle = new SavedDragonsUnionCastle();
            DragonsUnionCastleSaves saves = new DragonsUnionCastleSaves();
            saves.rebuilt = false;
            savedCastle.identifier = saves;
            dat.dragonsUnionCastle = savedCastle;
        }

        // The golden tree is saved only when it exists. Otherwise dat.goldenTree keeps whatever
        // SavingData starts with.
        GameObject goldenTree = GameObject.FindGameObjectWithTag("GoldenTree");
        if (goldenTree != null)
        {
            SavedGoldenTree tree = new SavedGoldenTree();
            tree.slotId = goldenTree.transform.parent.position;
            GoldenTreeSaves saves = new GoldenTreeSaves();
            saves.egg = goldenTree.GetComponent<GoldenTreeIdentifier>().egg;
            saves.remainingTime = goldenTree.GetComponent<GoldenTreeIdentifier>().remainingTime;
            saves.lastTime = DateTime.UtcNow;
            saves.eggGolden = goldenTree.GetComponent<GoldenTreeIdentifier>().eggGolden;
            saves.isRoot = goldenTree.GetComponent<GoldenTreeIdentifier>().isRoot;

            tree.identifier = saves;
            dat.goldenTree = tree;
        }

        GameObject[] path = GameObject.FindGameObjectsWithTag("Path");
        GameObject[] pine = GameObject.FindGameObjectsWithTag("Pine");
        GameObject[] rose = GameObject.FindGameObjectsWithTag("Rose");
        GameObject[] fountain = GameObject.FindGameObjectsWithTag("Fountain");
        GameObject[] dragon = GameObject.FindGameObjectsWithTag("DragonStatue");
        GameObject[] vending = GameObject.FindGameObjectsWithTag("VendingMachine");
        GameObject[] battle = GameObject.FindGameObjectsWithTag("BattleStatue");
        GameObject[] flowers = GameObject.FindGameObjectsWithTag("FlowersBush");
        // The eight decoration tags go into one list so each decoration is saved the same way,
        // keyed by its tag.
        List<GameObject> allDeco = new List<GameObject>();
        foreach (GameObject deco in path)
        {
            allDeco.Add(deco);
        }
        foreach (GameObject deco in pine)
        {
            allDeco.Add(deco);
        }
        foreach (GameObject deco in rose)
        {
            allDeco.Add(deco);
        }
        foreach (GameObject deco in fountain)
        {
            allDeco.Add(deco);
        }
        allDeco.AddRange(dragon);
        allDeco.AddRange(vending);
        allDeco.AddRange(battle);
        allDeco.AddRange(flowers);
        foreach (GameObject deco in allDeco)
        {
            if (deco.transform.parent != null)
            {
                SavedDecoration savedDeco = new SavedDecoration();
                savedDeco.slotId = deco.transform.parent.position;
                savedDeco.identificationName = deco.transform.tag;

                IsABuilding buildingState = deco.GetComponent<IsABuilding>();
                IsABuidingSaves buildingSaves = new IsABuidingSaves();
                buildingSaves.isBuilding = buildingState.isBuilding;
                buildingSaves.remainingTime = buildingState.remainingTime;
                buildingSaves.lastTime = DateTime.UtcNow;
                buildingSaves.notificationIdentifier = buildingState.notificationIdentifier;

                savedDeco.buildingSaves = buildingSaves;

                dat.allDecorations.Add(savedDeco);

            }
        }
    }

    void SpawnBreedingCave(string identificationName, SerializableVector3 slotId, BreedingCaveSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject cave = SpawnBuilding(identificationName, slotId, buildingSaves);

        BreedingCaveIdentifier caveIdentifier = cave.GetComponent<BreedingCaveIdentifier>();

        caveIdentifier.allBreedingDragons = identifier.allBreedingDragons;
        caveIdentifier.isBreeding = identifier.isBreeding;
        caveIdentifier.lastTime = identifier.lastTime;
        caveIdentifier.eggTimer = identifier.eggTimer;
        caveIdentifier.eggSpawned = identifier.eggSpawned;
        caveIdentifier.eggName = identifier.eggName;

        // The loop index i picks spawnPos, so spawnPos needs at least as many entries as
        // allBreedingDragons.
        for (int i = 0; i < caveIdentifier.allBreedingDragons.Count; i++)
        {
            // Every type with a matching name is instantiated, so names in allDragonsType must be
            // unique to get one instance per dragon.
            foreach (Dragon allDragon in dragonPlacement.allDragonsType)
            {
                if (allDragon.name == caveIdentifier.allBreedingDragons[i].name)
                {
                    GameObject activeDragon = Instantiate(allDragon.prefab);
                    activeDragon.transform.parent = cave.transform;
                    activeDragon.transform.localPosition = caveIdentifier.spawnPos[i];
                    activeDragon.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(-45, 45), 0);
                }
            }
        }
    }

    void SpawnHabitat(string identificationName, SerializableVector3 slotId, HabitatSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject habitat = SpawnBuilding(identificationName, slotId, buildingSaves);

        HabitatIdentifier habitatIdentifier = habitat.GetComponent<HabitatIdentifier>();

        habitatIdentifier.allDragons = identifier.allDragons;
        habitatIdentifier.space = identifier.space;
        habitatIdentifier.currentMoney = identifier.currentMoney;
        habitatIdentifier.lastTime = identifier.lastTime;

        for (int i = 0; i < habitatIdentifier.allDragons.Count; i++)
        {
            foreach (Dragon allDragon in dragonPlacement.allDragonsType)
            {
                if (allDragon.name == habitatIdentifier.allDragons[i].name)
                {
                    GameObject activeDragon = null;

                    // Breeding dragons get no instance in the habitat; their entry in allDragons
                    // points at the copy inside the cave instead.
                    if (!habitatIdentifier.allDragons[i].isBreeding)
                    {
                        activeDragon = Instantiate(allDragon.prefab);
                        activeDragon.transform.parent = habitat.transform;
                        // Unlike caves, the position index comes from the dragon's own saved
                        // spawnPos, not from the loop index.
                        activeDragon.transform.localPosition = habitatIdentifier.spawnPos[habitatIdentifier.allDragons[i].spawnPos];
                        activeDragon.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(-45, 45), 0);
                    }

                    AllDragon newDragon = new AllDragon();

                    if (habitatIdentifier.allDragons[i].isBreeding)
                    {
                        BreedingCaveIdentifier[] caves = FindObjectsOfType<BreedingCaveIdentifier>();
                        foreach (BreedingCaveIdentifier cave in caves)
                        {
                            for (int j = 0; j < cave.allBreedingDragons.Count; j++)
                            {
                                // This matches only when both entries are the same deserialized
                                // object. BinaryFormatter keeps shared references within one
                                // graph, so this works only while the cave list and the habitat
                                // list come from the same file.
                                if (cave.allBreedingDragons[j].originalDragon == habitatIdentifier.allDragons[i])
                                {
                                    // This takes the j-th child of the cave as the j-th breeding
                                    // dragon. It holds only while SpawnBreedingCave's dragon
                                    // instances are the cave's first children, in list order.
                                    newDragon.dragonGameobject = cave.gameObject.transform.GetChild(j).gameObject;
                                    // This leaves only the inner loop, so the remaining caves are
                                    // still searched. If no cave holds the dragon,
                                    // dragonGameobject stays null.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        newDragon.dragonGameobject = activeDragon;
                    }

                    newDragon.dragonName = allDragon.name;
                    newDragon.habitatDragon = habitatIdentifier.allDragons[i];
                    newDragon.isBreeding = habitatIdentifier.allDragons[i].isBreeding;
                    // Every habitat dragon is registered in allDragons and unlocked in the
                    // dragopedia. Park dragons below are not registered here.
                    allDragons.allDragons.Add(newDragon);
                    dragopediaManager.UnlockDragon(newDragon.dragonName);
                }
            }
        }
    }

    void SpawnFarm(string identificationName, SerializableVector3 slotId, FarmSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject farm = SpawnBuilding(identificationName, slotId, buildingSaves);

        FarmIdentifier farmIdentifier = farm.GetComponent<FarmIdentifier>();

        farmIdentifier.currentMoney = identifier.currentMoney;
        farmIdentifier.lastTime = identifier.lastTime;
        farmIdentifier.upgradedFarm = identifier.upgraded;

        // upgradedFarm is set before UpgradeFarm is called, and only saved upgraded farms call it.
        if (farmIdentifier.upgradedFarm)
        {
            farmIdentifier.UpgradeFarm();
        }
    }

    void SpawnPark(string identificationName, SerializableVector3 slotId, ParkSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject park = SpawnBuilding(identificationName, slotId, buildingSaves);

        ParkIdentifier parkIdentifier = park.GetComponent<ParkIdentifier>();

        parkIdentifier.space = identifier.space;
        parkIdentifier.allDragons = identifier.allDragons;
        parkIdentifier.lastTime = identifier.lastTime;

        for (int i = 0; i < parkIdentifier.allDragons.Count; i++)
        {
            foreach (Dragon allDragon in dragonPlacement.allDragonsType)
            {
                if (allDragon.name == parkIdentifier.allDragons[i].name)
                {
                    GameObject activeDragon = Instantiate(allDragon.prefab);
                    activeDragon.transform.parent = park.transform;
                    activeDragon.transform.localPosition = parkIdentifier.spawnPos[parkIdentifier.allDragons[i].spawnPos];
                    activeDragon.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(-45, 45), 0);
                    // Any remaining growing time above zero spawns the dragon small.
                    if (parkIdentifier.allDragons[i].remaingGrowingTime > 0)
                    {
                        activeDragon.GetComponent<DragonMover>().smallDragon = true;
                    }
                    // This marks the dragon's name as 1 in PlayerPrefs.
                    PlayerPrefs.SetInt(parkIdentifier.allDragons[i].name, 1);
                }
            }
        }
    }

    void SpawnGemsExtractor(string identificationName, SerializableVector3 slotId, GemsextractorSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject gems = SpawnBuilding(identificationName, slotId, buildingSaves);

        GemsextractorIdentifier gemsIdentifier = gems.GetComponent<GemsextractorIdentifier>();

        gemsIdentifier.currentMoney = identifier.currentMoney;
        gemsIdentifier.lastTime = identifier.lastTime;
        gemsIdentifier.upgradedGemsExtractor = identifier.upgraded;

        // The upgraded flag is restored before UpgradeGemsExtractor is applied.
        if (gemsIdentifier.upgradedGemsExtractor)
        {
            gemsIdentifier.UpgradeGemsExtractor();
        }
    }

    void SpawnSupplyDropPlatform(string identificationName, SerializableVector3 slotId, SupplyDropPlatformSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject supply = SpawnBuilding(identificationName, slotId, buildingSaves);

        SupplyDropPlatformIdentifier supplyIdentifier = supply.GetComponent<SupplyDropPlatformIdentifier>();

        supplyIdentifier.currentSupplyDrop = identifier.currentSupplyDrop;
        supplyIdentifier.lastTime = identifier.lastTime;
        supplyIdentifier.inventorySupplyDrops = identifier.inventorySupplyDrops;
    }

    void SpawnSpellFactory(string identificationName, SerializableVector3 slotId, SpellFactorySaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject spell = SpawnBuilding(identificationName, slotId, buildingSaves);

        SpellFactoryIdentifier spellIdentifier = spell.GetComponent<SpellFactoryIdentifier>();

        spellIdentifier.lastTime = identifier.lastTime;

        foreach (SavedSpell spellSave in identifier.spellsInProduction)
        {
            foreach (Spell spells in FindObjectOfType<SpellsManager>().allSpells)
            {
                if (spells.name == spellSave.name)
                {
                    // Each production entry is a clone of the SpellsManager template, so changing
                    // its remainingTime leaves the template untouched. Saved names with no
                    // template are dropped.
                    Spell appendSpell = (Spell)spells.Clone();
                    appendSpell.remainingTime = spellSave.remainingTime;
                    spellIdentifier.spellsInProduction.Add(appendSpell);
                }
            }
        }
    }

    void SpawnTrainingCamp(string identificationName, SerializableVector3 slotId, TrainingCampSaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject train = SpawnBuilding(identificationName, slotId, buildingSaves);

        TrainingCampIdentifier trainIdentifier = train.GetComponent<TrainingCampIdentifier>();

        trainIdentifier.dragonGettingTrained = identifier.dragonGettingTrained;
        trainIdentifier.remainingTime = identifier.remainingTime;
        trainIdentifier.choseInfo = identifier.choseInfo;
        trainIdentifier.lastTime = identifier.lastTime;
    }

    void SpawnResearchFacility(string identificationName, SerializableVector3 slotId, ResearchFacilitySaves identifier, IsABuidingSaves buildingSaves)
    {
        GameObject research = SpawnBuilding(identificationName, slotId, buildingSaves);

        ResearchFacilityIdentfier researchIdentifier = research.GetComponent<ResearchFacilityIdentfier>();

        researchIdentifier.remainingTime = identifier.remainingTime;
        researchIdentifier.selectedResearch = identifier.selectedResearch;
        researchIdentifier.lastTime = identifier.lastTime;
    }

    void SpawnDragonsUnionCastle(SerializableVector3 slotId, DragonsUnionCastleSaves identifier)
    {
        // A scene object named DragonsUnionCastle_Ruin must exist whenever a castle entry is
        // loaded. Only a rebuilt castle is moved onto its saved slot.
        DragonsUnionCastleIdentifer castle = GameObject.Find("DragonsUnionCastle_Ruin").GetComponent<DragonsUnionCastleIdentifer>();

        if (identifier.rebuilt)
        {
            castle.Rebuild();
            GameObject[] spawnSlots = GameObject.FindGameObjectsWithTag("Slot");
            for (int i = 0; i < spawnSlots.Length; i++)
            {
                if (spawnSlots[i].transform.position.x == slotId.x && spawnSlots[i].transform.position.y == slotId.y && spawnSlots[i].transform.position.z == slotId.z)
                {
                    Vector3 pos = spawnSlots[i].transform.position;
                    castle.transform.position = new Vector3(pos.x, 5, pos.z);
                    castle.transform.parent = spawnSlots[i].transform;
                    break;
                }
            }
        }
    }

    void SpawnGoldenTree(SerializableVector3 slotId, GoldenTreeSaves identifier)
    {
        // A saved tree whose slot is not found in the scene is not spawned.
        if (slotId != null)
        {
            GameObject[] spawnSlots = GameObject.FindGameObjectsWithTag("Slot");
            Transform parent = null;
            foreach (GameObject slot in spawnSlots)
            {
                if (slot.transform.position.x == slotId.x && slot.transform.position.y == slotId.y && slot.transform.position.z == slotId.z)
                {
                    parent = slot.transform;
                    break;
                }
            }
            if (parent != null)
            {
                GameObject tree = FindObjectOfType<GoldenTreeManager>().SpawnGoldenTree(parent);
                GoldenTreeIdentifier goldenTreeIdentifier = tree.GetComponent<GoldenTreeIdentifier>();

                goldenTreeIdentifier.egg = identifier.egg;
                goldenTreeIdentifier.lastTime = identifier.lastTime;
                goldenTreeIdentifier.eggGolden = identifier.eggGolden;
                goldenTreeIdentifier.remainingTime = identifier.remainingTime;
                goldenTreeIdentifier.isRoot = identifier.isRoot;
            }
        }
    }

    /// <summary>
    /// Instantiates every allBuildsType entry whose identificationName matches. There is no break,
    /// so duplicate names spawn several and only the last is returned. With no match it returns
    /// null, and every caller dereferences the result.
    /// </summary>
    GameObject SpawnBuilding(string identificationName, SerializableVector3 slotId, IsABuidingSaves buildingSaves)
    {
        GameObject building = null;

        foreach (Building buildings in buildingPlacement.allBuildsType)
        {
            if (identificationName == buildings.identificationName)
            {
                building = Instantiate(buildings.prefab);

                IsABuilding buildingState = building.GetComponent<IsABuilding>();
                buildingState.isBuilding = buildingSaves.isBuilding;
                buildingState.remainingTime = buildingSaves.remainingTime;
                buildingState.lastTime = buildingSaves.lastTime;
                // A null saved identifier keeps the prefab's own notificationIdentifier instead of
                // clearing it.
                if (buildingSaves.notificationIdentifier != null)
                {
                    buildingState.notificationIdentifier = buildingSaves.notificationIdentifier;
                }

                GameObject[] spawnSlots = GameObject.FindGameObjectsWithTag("Slot");

                for (int i = 0; i < spawnSlots.Length; i++)
                {
                    // Slots are matched by exact float equality. A slot whose position differs at
                    // all leaves the building at its prefab position with no parent, so SetData
                    // will not save it next time.
                    if (spawnSlots[i].transform.position.x == slotId.x && spawnSlots[i].transform.position.y == slotId.y && spawnSlots[i].transform.position.z == slotId.z)
                    {
                        Vector3 pos = spawnSlots[i].transform.position;
                        // The height is fixed at 5 whatever the slot's own y is; x and z come from
                        // the slot.
                        building.transform.position = new Vector3(pos.x, 5, pos.z);
                        building.transform.parent = spawnSlots[i].transform;
                        break;

                    }
                }

                building.GetComponent<Collider>().enabled = false;
                building.GetComponent<Collider>().enabled = true;
            }
        }
        return building;
    }

    void DestroyObstacles()
    {
        // Obstacles are matched to saved positions by exact equality. Destroy is deferred until
        // the end of the frame, so they remain in the scene for the rest of Load.
        GameObject[] obstacles = GameObject.FindGameObjectsWithTag("Obstacle");

        foreach (GameObject obstacle in obstacles)
        {
            foreach (SerializableVector3 obstacleId in dat.obstaclesToDestroy)
            {
                if (obstacle.transform.position.x == obstacleId.x && obstacle.transform.position.y == obstacleId.y && obstacle.transform.position.z == obstacleId.z)
                {
                    Destroy(obstacle);
                }
            }
        }
    }

    IEnumerator GemsBonusCoroutine()
    {
        // The bonus canvas stays up for 120 seconds and is then hidden.
        yield return new WaitForSeconds(120);
        bonusGemsCanvas.SetActive(false);
    }

    void GemsBonus()
    {
        bonusGemsCanvas.SetActive(true);
        StartCoroutine(GemsBonusCoroutine());
    }

    void SetOffer(GameObject canvas)
    {
        offerButton.SetActive(true);
        // RemoveAllListeners drops listeners added from code only, so each call leaves the button
        // bound to just the latest canvas.
        offerButton.GetComponent<Button>().onClick.RemoveAllListeners();
        offerButton.GetComponent<Button>().onClick.AddListener(delegate { canvas.SetActive(true); });
        // One click opens the offer and hides the button.
        offerButton.GetComponent<Button>().onClick.AddListener(delegate { offerButton.SetActive(false); });
    }
}
