/*
 * Builds, runs and tears down a single-player campaign battle on the battle map. OpenCanvas and
 * ChangeLevelText show the next level, read from the stored "CampaignLevel" plus one.
 * EnterCampaign switches the scene into battle mode, and GenerateLevel places goblin villages,
 * goblins, habitats with defending dragons, an optional training camp and statue, and path tiles
 * on a 10-unit grid, each draw keyed by the fixed seed and a running generationId. EndGame saves
 * progress and the reward when campaignResult is nonzero. ExitCampaign undoes everything
 * EnterCampaign and GenerateLevel did, using the shared occupiedPositions, removedObstacles and
 * the static MultiplayerManager lists.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelvilorEngine.Prefs;
using VelvilorEngine.Random;

public class CampaignManager : MonoBehaviour
{
    /// <summary>
    /// Static flag that EnterCampaign sets and ExitCampaign clears.
    /// </summary>
    public static bool isInCampaign;
    /// <summary>
    /// Zero means the level was lost; EndGame treats any other value as a win. ExitCampaign resets
    /// it to zero.
    /// </summary>
    public static int campaignResult;

    public GameObject HUDCanvas;
    public GameObject campaignCanvas;
    public GameObject battleCanvas;
    public GameObject endCanvas;
    public Text levelAndRewardsText;

    [Header("Prefabs")]
    public GameObject goblinVillage;
    public GameObject goblin;
    public GameObject trainingCamp;
    public GameObject dragonStatue;
    public GameObject path;
    public Sprite battleIcon;
    public Sprite trophiesIcon;
    public List<CampaignHabitat> campaignHabitats = new List<CampaignHabitat>();
    public GameObject spawnButtonPrefab;

    private GameObject hall, dragonsUnionCastle;

    [Header("Generation")]
    private const int seed = 928214579;
    /// <summary>
    /// Running key for each random draw. It starts at (level - 1) * 1000, so level 5 begins at
    /// 4000, and every placement advances it.
    /// </summary>
    private uint generationId;
    /// <summary>
    /// Grid cells taken by buildings and paths in the current level. Goblins are tracked apart in
    /// GenerateLevel and are not added here.
    /// </summary>
    private List<Vector3> occupiedPositions = new List<Vector3>();
    /// <summary>
    /// Scene obstacles hidden by RemoveObstacle. ExitCampaign shows them again.
    /// </summary>
    private List<GameObject> removedObstacles = new List<GameObject>();

    public void OpenCanvas()
    {
        // The stored value is the last level completed, so the level on offer is one higher. A
        // stored 100 gives 101, which means every level is done.
        int currentLevel = AdvancedPrefs.GetInt("CampaignLevel") + 1;

        if (currentLevel != 101)
        {
            // The reward is floor(level^1.275). Level 1 gives 1, level 10 gives floor(18.8) = 18,
            // and level 100 gives floor(354.8) = 354. EndGame uses the same formula.
            int reward = Mathf.FloorToInt(Mathf.Pow(currentLevel, 1.275f));
            levelAndRewardsText.text = "Level: " + currentLevel + "\nReward: " + reward;
        }
        else
        {
            // Level 100 reached
            campaignCanvas.transform.Find("Description").gameObject.SetActive(false);
            campaignCanvas.transform.Find("LevelAndReward").gameObject.SetActive(false);
            campaignCanvas.transform.Find("BattleButton").gameObject.SetActive(false);
            campaignCanvas.transform.Find("BattlePoints").gameObject.SetActive(false);
            campaignCanvas.transform.Find("Level100").gameObject.SetActive(true);
        }
    }

    public void ChangeLevelText(Text text)
    {
        int level = AdvancedPrefs.GetInt("CampaignLevel") + 1;
        // The "@" marker in the template is replaced by the next level number.
        text.text = "Ready to fight the next\nlevel (Level @)?".Replace("@", level.ToString());
    }

    public void EnterCampaign()
    {
        isInCampaign = true;
        MultiplayerManager.currentState = MatchState.Connected;

        // The camera centre (0, 0, -300) matches the middle of the grid used by
        // GetRandomFreePosition, whose z runs from -330 to -270.
        Camera.main.transform.GetComponent<TouchCamera>().target = new Vector3(0, 0, -300);
        Camera.main.transform.GetComponent<TouchCamera>().DeactiveCamera();
        TouchCamera.inBattle = true;

        HUDCanvas.SetActive(false);
        campaignCanvas.GetComponent<CanvasAnimator>().Close();
        battleCanvas.SetActive(true);
        battleCanvas.transform.Find("Timer").gameObject.SetActive(false);

        Time.timeScale = 1f;
        GameObject.Find("BattleShip").GetComponent<Animator>().SetTrigger("can");
        // hall and dragonsUnionCastle are kept in fields because GameObject.Find does not return
        // inactive objects. ExitCampaign needs these references to turn them back on.
        hall = GameObject.FindGameObjectWithTag("BattleHall");
        hall.SetActive(false);
        dragonsUnionCastle = GameObject.Find("DragonsUnionCastle_Ruin_Battle");
        dragonsUnionCastle.SetActive(false);

        // Cells from the last campaign level are dropped so GenerateLevel starts on an empty grid.
        occupiedPositions = new List<Vector3>();

        GenerateLevel();

        SetDragonsButtons();
        SetSpellsButtons();

    }

    public void EndGame()
    {
        MultiplayerManager.currentState = MatchState.Finished;
        // A loss leaves the stored level and points unchanged and shows +0.
        if (campaignResult == 0)
        {
            endCanvas.transform.Find("Title").GetComponent<Text>().text = "Level failed";
            endCanvas.transform.Find("Player_0").gameObject.SetActive(false);
            endCanvas.transform.Find("PlayerPercentage_0").gameObject.SetActive(false);
            endCanvas.transform.Find("Player_1").gameObject.SetActive(false);
            endCanvas.transform.Find("PlayerPercentage_1").gameObject.SetActive(false);
            endCanvas.transform.Find("Image").GetComponent<Image>().sprite = battleIcon;
            endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "+0";
        }
        else
        {
            // On a win the next level is stored as completed and its reward is added to
            // "BattlePoints". The two player rows are hidden, and ExitCampaign restores them.
            int currentLevel = AdvancedPrefs.GetInt("CampaignLevel") + 1;
            int reward = Mathf.FloorToInt(Mathf.Pow(currentLevel, 1.275f));
            AdvancedPrefs.SetInt("CampaignLevel", currentLevel);
            AdvancedPrefs.SetInt("BattlePoints", AdvancedPrefs.GetInt("BattlePoints") + reward);
            endCanvas.transform.Find("Title").GetComponent<Text>().text = "Level completed!";
            endCanvas.transform.Find("Player_0").gameObject.SetActive(false);
            endCanvas.transform.Find("PlayerPercentage_0").gameObject.SetActive(false);
            endCanvas.transform.Find("Player_1").gameObject.SetActive(false);
            endCanvas.transform.Find("PlayerPercentage_1").gameObject.SetActive(false);
            endCanvas.transform.Find("Image").GetComponent<Image>().sprite = battleIcon;
            endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "+" + reward;
        }
    }

    public void ExitCampaign()
    {
        // This reverses EnterCampaign. It restores the camera, HUD, timer, hall and castle, then
        // destroys everything the level spawned and clears the static lists that
        // MultiplayerManager shares.
        MultiplayerManager.currentState = MatchState.Left;
        isInCampaign = false;
        campaignResult = 0;
        Time.timeScale = 1f;

        Camera.main.transform.GetComponent<TouchCamera>().target = new Vector3(0.5f, 0f, 0f);
        TouchCamera.inBattle = false;

        HUDCanvas.SetActive(true);

        MultiplayerManager.selectedDragon = null;
        MultiplayerManager.selectedSpell = null;
        // The first drop switched the match timer over; reset, it would run down in the town and end the next battle.
        FindObjectOfType<MultiplayerManager>().firstTimer = 0;
        FindObjectOfType<MultiplayerManager>().firstTimerFinished = false;
        battleCanvas.transform.Find("Timer").gameObject.SetActive(true);
        endCanvas.SetActive(false);
        GameObject.Find("BattleShip").GetComponent<Animator>().SetTrigger("exit");
        hall.SetActive(true);
        dragonsUnionCastle.SetActive(true);

        // The match's end canvas is restored: the players' names and percentages shown again, the trophies icon.
        endCanvas.transform.Find("Player_0").gameObject.SetActive(true);
        endCanvas.transform.Find("PlayerPercentage_0").gameObject.SetActive(true);
        endCanvas.transform.Find("Player_1").gameObject.SetActive(true);
        endCanvas.transform.Find("PlayerPercentage_1").gameObject.SetActive(true);
        endCanvas.transform.Find("Image").GetComponent<Image>().sprite = trophiesIcon;

        // These are the obstacles hidden under spawned objects by RemoveObstacle.
        foreach (GameObject obstacle in removedObstacles)
        {
            obstacle.SetActive(true);
        }

        // Union skips a transform that appears in both lists, so no dragon is destroyed twice.
        // Null entries are skipped.
        foreach (Transform dragon in MultiplayerManager.spawnedDefenseDragons.Union(MultiplayerManager.spawnedMultiplayerDragons))
        {
            if (dragon != null)
            {
                Destroy(dragon.GetComponent<MultiplayerDragon>().pool);
                Destroy(dragon.gameObject);
            }
        }

        // Every building, goblin and dragon from GenerateLevel is parented to this container, so
        // destroying it removes them all.
        Destroy(GameObject.Find("CampaignContainer"));

        GameObject.FindGameObjectsWithTag("Prop").ToList().ForEach(prop => Destroy(prop));
        MultiplayerManager.spawnedDefenseDragons = new List<Transform>();
        MultiplayerManager.spawnedMultiplayerDragons = new List<Transform>();
        MultiplayerManager.spawnedBuildings = new List<Transform>();
        MultiplayerManager.buildingsCount = 0f;
        MultiplayerManager.destroyedBuildings = 0f;
        // These are the spawn buttons made by SetDragonsButtons and SetSpellsButtons. They must be
        // removed before the next EnterCampaign adds a fresh set.
        foreach (Transform child in battleCanvas.transform.GetChild(0).GetChild(0))
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Adds one spawn button for each dragon type the player owns. Dragons that are breeding are
    /// not counted, nor are those whose parent is tagged "Park".
    /// </summary>
    private void SetDragonsButtons()
    {
        foreach (Dragon dragon in All.dragonsPlacement.allDragonsType)
        {
            int count = 0;
            bool dragonIsAMaster = false;
            foreach (AllDragon d in All.allDragons.allDragons)
            {
                if (dragon.name == d.dragonName && !d.isBreeding && d.dragonGameobject.transform.parent.tag != "Park")
                {
                    count++;
                    // Only the last matching dragon sets this flag, so a type counts as master
                    // when its last counted instance is one.
                    dragonIsAMaster = d.dragonGameobject.GetComponent<DragonIdentifier>().isAMasterDragon;
                }
            }

            if (count > 0)
            {
                GameObject spawnedButton = Instantiate(spawnButtonPrefab, battleCanvas.transform.GetChild(0).GetChild(0));
                spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;
                if (!dragonIsAMaster)
                {
                    spawnedButton.transform.Find("Text").GetComponent<Text>().text = "x" + count;
                    spawnedButton.GetComponent<DragonButton>().count = count;
                }
                else
                {
                    spawnedButton.transform.Find("Text").GetComponent<Text>().text = "";
                    // A master button shows no count and centres its image. It stores -5 in count
                    // instead of a number of uses.
                    spawnedButton.GetComponent<DragonButton>().count = -5;
                    spawnedButton.GetComponent<RectTransform>().transform.Find("Image").localPosition = new Vector3(0, 0, 0);
                }

                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
                // The lambda captures this loop's dragon and button, so each click resizes its own
                // button.
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<MultiplayerManager>().ResizeSpawnButton(spawnedButton, dragon));
            }
        }
    }

    /// <summary>
    /// Adds one button for each spell whose finished copies, those with remainingTime of 0 or less,
    /// are waiting in the spell factory.
    /// </summary>
    private void SetSpellsButtons()
    {
        foreach (Spell spell in FindObjectOfType<SpellsManager>().allSpells)
        {
            SpellFactoryIdentifier spellFactoryIdentifier = FindObjectOfType<SpellFactoryIdentifier>();
            // With no factory in the scene the loop stops, and no spell buttons are made at all.
            if (spellFactoryIdentifier == null)
                break;

            int count = 0;
            foreach (Spell s in spellFactoryIdentifier.spellsInProduction)
            {
                if (spell.name == s.name && s.remainingTime <= 0)
                {
                    count++;
                }
            }

            if (count > 0)
            {
                GameObject spawnedButton = Instantiate(spawnButtonPrefab, battleCanvas.transform.GetChild(0).GetChild(0));
                spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = spell.icon;
                spawnedButton.transform.Find("Text").GetComponent<Text>().text = "x" + count;
                spawnedButton.GetComponent<DragonButton>().count = count;

                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<MultiplayerManager>().ResizeSpellButton(spawnedButton, spell));
            }
        }
    }

    /// <summary>
    /// Places the level in a fixed order, each step moving generationId forward. Paths come last
    /// because their candidates come from every cell already taken.
    /// </summary>
    private void GenerateLevel()
    {
        Transform gameContainer = new GameObject("CampaignContainer").transform;
        int level = AdvancedPrefs.GetInt("CampaignLevel") + 1;
        generationId = (uint)(level - 1) * 1000;

        // Goblin Villages
        int villagesCount = Mathf.CeilToInt(level / 10f);
        for (int i = 0; i < villagesCount; i++)
        {
            Vector3 spawnPosition = GetRandomFreePosition(generationId);
            GameObject spawnedGoblinVillage = Instantiate(goblinVillage, spawnPosition, Quaternion.identity);
            // The random value 1 to 4 times 90 gives one of four quarter-turn rotations.
            spawnedGoblinVillage.transform.localRotation = Quaternion.Euler(0, SimpleRandom.SeedRandom(seed, generationId + 2, 1, 4) * 90, 0);
            spawnedGoblinVillage.transform.parent = gameContainer;
            MultiplayerManager.spawnedBuildings.Add(spawnedGoblinVillage.transform);
            MultiplayerManager.buildingsCount++;
            RemoveObstacle(spawnPosition);
            generationId += 3;
        }

        // Goblins
        int goblinsCount = Mathf.CeilToInt(level / 2.5f);
        List<Vector3> taken = new List<Vector3>();
        while (goblinsCount > 0)
        {
            // At this point occupiedPositions holds only villages. The loop deals goblins to the
            // villages in turn and wraps around until none are left.
            foreach (Vector3 p in occupiedPositions)
            {
                Vector3 pos = new Vector3();
                bool foundFree = false;
                do
                {
                    int xR = SimpleRandom.SeedRandom(seed, generationId, 0, 1);
                    if (xR == 0) { xR = -1; }
                    int zR = SimpleRandom.SeedRandom(seed, generationId + 1, 0, 1);
                    if (zR == 0) { zR = -1; }
                    // Each goblin stands on one of four diagonal spots, 4 units off the village in
                    // x and z and 1.75 lower. The list taken keeps two goblins off the same spot.
                    pos = new Vector3(p.x + xR * 4, p.y - 1.75f, p.z + zR * 4);
                    if (!taken.Contains(pos))
                    {
                        taken.Add(pos);
                        foundFree = true;
                    }
                    else
                    {
                        generationId += 2;
                    }
                } while (!foundFree);
                GameObject spawnedGoblin = Instantiate(goblin, pos, Quaternion.identity);
                spawnedGoblin.transform.parent = gameContainer;
                BecomeMultiplayerDragon(spawnedGoblin);
                generationId += 2;
                goblinsCount--;
                if (goblinsCount == 0) { break; }
            }
        }


        // Campaign Habitats
        foreach (CampaignHabitat habitat in campaignHabitats)
        {
            int habitatsCount = 0;
            int newestCopyLevel = 0;
            // Habitats below level 90 come in up to two copies, a second unlocking five levels
            // after the first. newestCopyLevel holds the level at which the newest copy
            // unlocked.
            if (habitat.firstLevel < 90)
            {
                if (level >= habitat.firstLevel)
                {
                    habitatsCount++;
                    newestCopyLevel = habitat.firstLevel;
                }
                if (level >= habitat.firstLevel + 5)
                {
                    habitatsCount++;
                    newestCopyLevel = habitat.firstLevel + 5;
                }
            }
            else
            {
                if (level >= habitat.firstLevel)
                {
                    habitatsCount = 1;
                }
            }
            // Each habitat copy takes a free cell, is counted as a building and gets its dragons
            // from the habitat's spawnPos offsets.
            for (int i = 0; i < habitatsCount; i++)
            {
                Vector3 spawnPosition = GetRandomFreePosition(generationId);
                GameObject spawnedHabitat = Instantiate(habitat.prefab, spawnPosition, Quaternion.identity);
                spawnedHabitat.transform.localRotation = Quaternion.Euler(0, 180, 0);
                spawnedHabitat.transform.parent = gameContainer;
                MultiplayerManager.spawnedBuildings.Add(spawnedHabitat.transform);
                MultiplayerManager.buildingsCount++;
                // Layer 2 is Unity's Ignore Raycast layer, so the downward ray in RemoveObstacle
                // does not stop on this object.
                spawnedHabitat.layer = 2;
                RemoveObstacle(spawnPosition);
                // Destroy takes effect at the end of the frame, so spawnPos is still read from
                // this component below.
                Destroy(spawnedHabitat.GetComponent<HabitatIdentifier>());

                if (habitat.firstLevel < 90)
                {
                    int dragonCount = 1;
                    // Dragons per habitat grow with the levels since the newest copy unlocked: 1
                    // at once, 2 after one level, 3 after three. For example, with firstLevel 20
                    // at level 23 there is 1 habitat, newestCopyLevel is 20, and it holds 3
                    // dragons. At level 26 there are 2, it resets to 25 and each holds 2.
                    if (level >= newestCopyLevel + 1)
                    {
                        dragonCount = 2;
                    }
                    if (level >= newestCopyLevel + 3)
                    {
                        dragonCount = 3;
                    }

                    for (int j = 0; j < dragonCount; j++)
                    {
                        GameObject spawnedDragon = Instantiate(
                            All.dragonsPlacement.allDragonsType.Where(x => x.identificationName.Replace("Dragon", "") == habitat.prefab.transform.name.Replace("Habitat", "")).ToList()[0].prefab,
                            spawnedHabitat.GetComponent<HabitatIdentifier>().spawnPos[j] + spawnPosition,
                            Quaternion.identity);
                        spawnedDragon.transform.parent = gameContainer;
                        BecomeMultiplayerDragon(spawnedDragon);
                    }
                }
                else
                {
                    // Habitats from level 90 up hold one dragon, at their first spawn offset.
                    GameObject spawnedDragon = Instantiate(
                            All.dragonsPlacement.allDragonsType.Where(x => x.identificationName.Replace("Dragon", "") == habitat.prefab.transform.name.Replace("Habitat", "")).ToList()[0].prefab,
                            spawnedHabitat.GetComponent<HabitatIdentifier>().spawnPos[0] + spawnPosition,
                            Quaternion.identity);
                    spawnedDragon.transform.parent = gameContainer;
                    BecomeMultiplayerDragon(spawnedDragon);
                }

                generationId += 2;
            }
        }

        // Training Camp
        if ((level + 2) % 4 == 0)
        {
            Vector3 spawnPosition = GetRandomFreePosition(generationId);
            GameObject spawnedTrainingCamp = Instantiate(trainingCamp, spawnPosition, Quaternion.identity);
            spawnedTrainingCamp.transform.localRotation = Quaternion.Euler(0, 180, 0);
            spawnedTrainingCamp.transform.parent = gameContainer;
            MultiplayerManager.spawnedBuildings.Add(spawnedTrainingCamp.transform);
            MultiplayerManager.buildingsCount++;
            spawnedTrainingCamp.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            spawnedTrainingCamp.layer = 2;
            RemoveObstacle(spawnPosition);
            generationId += 2;
        }

        // DragonStatue
        if (level % 10 == 0)
        {
            Vector3 spawnPosition = GetRandomFreePosition(generationId);
            GameObject spawnedDragonStatue = Instantiate(dragonStatue, spawnPosition, Quaternion.identity);
            spawnedDragonStatue.transform.localRotation = Quaternion.Euler(0, 180, 0);
            spawnedDragonStatue.transform.parent = gameContainer;
            spawnedDragonStatue.layer = 2;
            Destroy(spawnedDragonStatue.GetComponent<BoxCollider>());
            RemoveObstacle(spawnPosition);
            generationId += 2;
        }

        // Path
        for (int i = 0; i < villagesCount; i++)
        {
            List<Vector3> freePositions = new List<Vector3>();

            foreach (Vector3 occupied in occupiedPositions)
            {
                Vector3 path1Pos = new Vector3(occupied.x + 10, occupied.y, occupied.z);
                // The bounds keep candidates inside the grid, where x runs from -30 to 30 and z
                // from -330 to -270. A cell next to several taken cells is added more than once,
                // so it is more likely to be picked.
                if (!IsPositionContained(path1Pos) && path1Pos.x < 35)
                {
                    freePositions.Add(path1Pos);
                }
                Vector3 path2Pos = new Vector3(occupied.x - 10, occupied.y, occupied.z);
                if (!IsPositionContained(path2Pos) && path2Pos.x > -35)
                {
                    freePositions.Add(path2Pos);
                }
                Vector3 path3Pos = new Vector3(occupied.x, occupied.y, occupied.z + 10);
                if (!IsPositionContained(path3Pos) && path3Pos.z < -265)
                {
                    freePositions.Add(path3Pos);
                }
                Vector3 path4Pos = new Vector3(occupied.x, occupied.y, occupied.z - 10);
                if (!IsPositionContained(path4Pos) && path4Pos.z > -335)
                {
                    freePositions.Add(path4Pos);
                }
            }

            // The index range 0 to Count - 1 assumes at least one candidate was found.
            Vector3 finalPathPosition = freePositions[SimpleRandom.SeedRandom(seed, generationId, 0, freePositions.Count - 1)];
            occupiedPositions.Add(finalPathPosition);
            GameObject spawnedPath = Instantiate(path, finalPathPosition, Quaternion.identity);
            spawnedPath.transform.localRotation = Quaternion.Euler(0, 180, 0);
            spawnedPath.transform.parent = gameContainer;
            spawnedPath.layer = 2;
            Destroy(spawnedPath.GetComponent<BoxCollider>());
            RemoveObstacle(finalPathPosition);
            generationId++;
        }
    }

    /// <summary>
    /// Turns a spawned model into a defender for the battle. It removes the Animator, adds a
    /// trigger collider, a MultiplayerDragon flagged as defense, an AudioSource and a Rigidbody
    /// without gravity, and registers it so ExitCampaign destroys it.
    /// </summary>
    private void BecomeMultiplayerDragon(GameObject spawnedMultiplayerDragon)
    {
        Destroy(spawnedMultiplayerDragon.GetComponent<Animator>());
        spawnedMultiplayerDragon.AddComponent<BoxCollider>().isTrigger = true;
        spawnedMultiplayerDragon.AddComponent<MultiplayerDragon>().isADefenseDragon = true;
        spawnedMultiplayerDragon.AddComponent<AudioSource>();
        spawnedMultiplayerDragon.AddComponent<Rigidbody>().useGravity = false;

        MultiplayerManager.spawnedDefenseDragons.Add(spawnedMultiplayerDragon.transform);
    }

    private void RemoveObstacle(Vector3 position)
    {
        // The ray runs 100 units down from the spawn point. Only an object named "Slot" that has a
        // child counts, and its first child is hidden and recorded.
        if (Physics.Raycast(position, Vector3.down, out RaycastHit hit, 100) && hit.transform.name == "Slot" && hit.transform.childCount > 0)
        {
            removedObstacles.Add(hit.transform.GetChild(0).gameObject);
            hit.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks a grid cell from two draws at index and index + 1. On a collision, both index and
    /// generationId move on by 2, so the caller's later draws follow on from the retry.
    /// </summary>
    private Vector3 GetRandomFreePosition(uint index)
    {
        Vector3 pos = new Vector3();
        bool foundFree = false;
        do
        {
            int xR = Normalization(SimpleRandom.SeedRandom(seed, index, 1, 16)) - 4;
            int zR = Normalization(SimpleRandom.SeedRandom(seed, index + 1, 1, 16)) - 4;
            // x runs from -30 to 30 and z from -330 to -270, with a fixed height of 5.01. Exact
            // equality in IsPositionContained works because every cell is built from the same
            // arithmetic.
            pos = new Vector3(xR * 10, 5.01f, zR * 10 - 300);
            if (!IsPositionContained(pos))
            {
                occupiedPositions.Add(pos);
                foundFree = true;
            }
            else
            {
                index += 2;
                generationId += 2;
            }
        } while (!foundFree);

        return pos;
    }

    private bool IsPositionContained(Vector3 position)
    {
        bool contained = false;
        foreach (Vector3 p in occupiedPositions)
        {
            if (p.x == position.x && p.y == position.y && p.z == position.z)
                contained = true;
        }

        return contained;
    }

    /// <summary>
    /// Maps draws 1 to 16 onto steps 1 to 7. Draws 3 to 6, 7 to 10 and 11 to 14 share a step, so
    /// after subtracting 4 the middle offsets -1, 0 and 1 cover four inputs each, while -3, -2, 2
    /// and 3 cover one. Any other input returns 0.
    /// </summary>
    private int Normalization(int n)
    {
        if (n == 1) { return 1; }
        if (n == 2) { return 2; }
        if (n >= 3 && n <= 6) { return 3; }
        if (n >= 7 && n <= 10) { return 4; }
        if (n >= 11 && n <= 14) { return 5; }
        if (n == 15) { return 6; }
        if (n == 16) { return 7; }

        return 0;
    }
}
