/*
 * Runs a real-time Play Games battle. Once connected, each side sends its own base as
 * colon-separated ASCII messages: buildings, cleared obstacles, dragon boosts, defending dragons
 * and player name. OnRealTimeByteArrayMessageReceived rebuilds the opponent's base on the battle
 * island, 300 units down the z axis. FixedUpdate runs a 30-second then a 150-second countdown.
 * Update turns destroyed over counted buildings into a percentage and calls EndGame; SetEndCanvas
 * compares both sides' percentages to settle trophies. ExitGame resets the static match state, and
 * OnApplicationQuit leaves flags that Start turns into a penalty.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using VelvilorEngine.Prefs;
using System.Collections;
using GooglePlayGames;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class MultiplayerManager : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of the first countdown, which OnRoomConnected loads into firstTimer.
    /// </summary>
    public static float maxFirstTimer = 30;
    /// <summary>
    /// Length of the second countdown, 150 seconds; FixedUpdate loads it into firstTimer once the
    /// first one runs out, and the match ends when it reaches zero.
    /// </summary>
    public static float maxSecondTimer = 2 * 60 + 30;

    public LevelsManager levelsManager;
    public BuildingPlacement buildingPlacement;
    public DragonsPlacement dragonsPlacement;
    public AllDragons allDragons;
    public FloatingText floatingText;

    /// <summary>
    /// Current pick from the spawn bar; ResizeSpawnButton and ResizeSpellButton set one and clear
    /// the other, and ExitGame clears both.
    /// </summary>
    public static Dragon selectedDragon;
    public static Spell selectedSpell;
    [HideInInspector] public GameObject selectedButton;

    public GameObject HUDCanvas;
    public GameObject battleCanvas;
    public GameObject endCanvas;
    public GameObject lostLastMatchCanvas;
    public Image antiInteraction;
    public GameObject newRankCanvas;

    public GameObject healthBarPrefab;
    public GameObject shieldBarPrefab;

    public GameObject inboxButton;

    public Text timerText;
    public Text destructionText;

    /// <summary>
    /// Holds whichever countdown is running; it stays 0 until OnRoomConnected, and FixedUpdate only
    /// counts down while it is nonzero.
    /// </summary>
    [HideInInspector] public float firstTimer = 0;
    public bool firstTimerFinished = false;
    bool secondTimerFinished = false;
    /// <summary>
    /// Denominator and numerator of the destruction percentage; they are floats so the division is
    /// not integer, e.g. 3 of 8 gives 37.5, floored to 37%. Each received destroyable building and
    /// the hall copy add one to buildingsCount.
    /// </summary>
    public static float buildingsCount = 0;
    public static float destroyedBuildings = 0;

    /// <summary>
    /// Static lists of battle objects, shared by all instances and kept between matches; ExitGame
    /// destroys their objects and replaces the lists.
    /// </summary>
    public static List<Transform> spawnedMultiplayerDragons = new List<Transform>();
    public static List<Transform> spawnedBuildings = new List<Transform>();
    public static List<Transform> spawnedDefenseDragons = new List<Transform>();
    /// <summary>
    /// Boosts received from the opponent, looked up when a defending dragon arrives, so the
    /// matching boost must already be here by then.
    /// </summary>
    List<DragonBoost> defenseBoosts = new List<DragonBoost>();

    public GameObject spawnButtonPrefab;
    public Sprite supplyDropIcon;
    public Sprite battleStandardIcon;

    /// <summary>
    /// -100 means the opponent's percentage has not arrived; received values are clamped to 0..100,
    /// so they can never equal it.
    /// </summary>
    int receivedPercentage = -100;
    /// <summary>
    /// Shown on the end screen until a Name message replaces it.
    /// </summary>
    string enemyName = "Player 2";

    public static MatchState currentState;

    /// <summary>
    /// Set once SetEndCanvas has shown a result with the opponent's percentage; stops Update and
    /// EndGameCoroutine from settling the match a second time.
    /// </summary>
    bool finished = false;
    GameObject hiddenCastleRuin;   // the battle island's castle ruin, hidden while the opponent's rebuilt castle stands
    GameObject hiddenHall;   // the battle island's hall, hidden while its copy is fought

    /// <summary>
    /// Whether the current room came from automatch; SetEndCanvas awards no trophies when it is
    /// false.
    /// </summary>
    private static bool isAutoMatch;

    public static void CreateGameWithInvitationScreen()
    {
        PlayGamesMultiPlayer.CreateWithInvitationScreen();
        isAutoMatch = false;
    }

    public static void CreateQuickGame(int gameVariant)
    {
        // The variant groups automatch players; CreateCompetitiveRoom passes the player's trophy
        // band.
        PlayGamesMultiPlayer.CreateQuickGame(gameVariant);
        isAutoMatch = true;
    }

    public static void SendReliableStringToAll(string message)
    {
        // Encoding.ASCII turns characters outside ASCII into '?', so names and identifiers only
        // arrive intact if they are ASCII. If encoding throws, the error is only logged and the
        // send still goes ahead with data as it stands.
        byte[] data = null;
        try
        {
            data = Encoding.ASCII.GetBytes(message);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        PlayGamesMultiPlayer.SendReliableBytesToAll(data);
    }

    public static void LeaveRoom()
    {
        PlayGamesMultiPlayer.LeaveRoom();
    }

    public void OnRoomLeft()
    {
        Debug.Log("MultiplayerManager: room left.");
        currentState = MatchState.Left;
    }

    public void OnPlayerConnected(string playerId, string playerName)
    {

    }

    public void OnPlayerDisconnectedFromRoom(string playerId, string playerName)
    {
        print(playerName);
    }

    /// <summary>
    /// Each message is 'Kind:field:field...' in ASCII. Empty fields are dropped, so a trailing
    /// colon adds nothing. Every kind is checked on its own with Contains on the first field. Any
    /// failure, such as a missing field, a bad number or an unknown prefab, is caught and logged,
    /// and whatever was spawned before the failure stays in place.
    /// </summary>
    public void OnRealTimeByteArrayMessageReceived(bool isReliable, string playerId, string playerName, byte[] data)
    {
        try
        {
            string text = Encoding.ASCII.GetString(data);
            string[] message = text.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

            // Building message: identifier, x, z and an optional fifth 'Upgraded' field.
            // message[1] is matched against identificationName, which the sender fills from its
            // building tag.
            if (message[0].Contains("Building"))
            {
                GameObject buildingPrefab = null;
                foreach (Building building in buildingPlacement.allBuildsType)
                {
                    if (building.identificationName == message[1])
                    {
                        buildingPrefab = building.prefab;
                        break;
                    }
                }

                // A castle is not a placed prefab: the battle island's ruin is cloned, rebuilt and
                // moved to the sent spot. The ruin itself is hidden until ExitGame shows it again.
                // The clone is listed for cleanup but not counted toward destruction.
                if (message[1].Contains("Castle"))
                {
                    var original = GameObject.Find("DragonsUnionCastle_Ruin_Battle");
                    var clone = Instantiate(original);
                    clone.GetComponent<DragonsUnionCastleIdentifer>().Rebuild();
                    clone.AddComponent<BoxCollider>();
                    // Sent x and z are home-island coordinates; subtracting 300 from z puts the
                    // copy on the battle island, e.g. z 12.5 lands at -287.5, at a fixed height of
                    // 5.01.
                    clone.transform.position = new Vector3(float.Parse(message[2], CultureInfo.InvariantCulture), 5.01f, float.Parse(message[3], CultureInfo.InvariantCulture) + -300);
                    clone.transform.name = "ClonedCastle";
                    spawnedBuildings.Add(clone.transform);

                    original.SetActive(false);
                    hiddenCastleRuin = original;
                }

                if (buildingPrefab != null)
                {
                    GameObject building = Instantiate(buildingPrefab, GameObject.Find("BattleTerrain").transform);
                    building.transform.position = new Vector3(float.Parse(message[2], CultureInfo.InvariantCulture), 5.01f, float.Parse(message[3], CultureInfo.InvariantCulture) + -300);

                    // Removing HabitatIdentifier keeps the copy out of
                    // FindObjectsOfType<HabitatIdentifier> searches such as the one in
                    // SendDragons.
                    if (building.transform.name.Contains("Habitat"))
                    {
                        Destroy(building.GetComponent<HabitatIdentifier>());
                    }

                    // Only a five-field message can carry the upgrade flag; checking the length
                    // first avoids reading message[4] from a four-field one.
                    if (message.Length == 5 && message[4].Contains("Upgraded"))
                    {
                        if (building.GetComponent<FarmIdentifier>() != null)
                        {
                            building.GetComponent<FarmIdentifier>().UpgradeFarm();
                        }
                        if (building.GetComponent<GemsextractorIdentifier>() != null)
                        {
                            building.GetComponent<GemsextractorIdentifier>().UpgradeGemsExtractor();
                        }
                    }

                    // Decorations lose their BoxCollider; the other building types keep theirs.
                    switch (building.tag)
                    {
                        case "Path":
                        case "Rose":
                        case "Fountain":
                        case "Pine":
                        case "DragonStatue":
                        case "FlowersBush":
                            Destroy(building.GetComponent<BoxCollider>());
                            break;
                    }

                    // Retagging comes after the switch above, which needs the prefab's original
                    // tag.
                    building.tag = "Multiplayer";
                    building.gameObject.layer = 8;

                    // Only buildings whose MultiplayerBuilding allows destruction count toward the
                    // percentage and join spawnedBuildings.
                    if (building.GetComponent<MultiplayerBuilding>() != null && building.GetComponent<MultiplayerBuilding>().canBeDestroyed)
                    {
                        buildingsCount += 1;
                        if (building.transform != null)
                        {
                            spawnedBuildings.Add(building.transform);
                        }
                    }
                }
            }

            // Boost message: name, health, damage and attack speed, stored for the defending
            // dragons that follow.
            if (message[0].Contains("Boost"))
            {
                DragonBoost boost = new DragonBoost();
                boost.name = message[1];
                boost.health = float.Parse(message[2], CultureInfo.InvariantCulture);
                boost.damage = float.Parse(message[3], CultureInfo.InvariantCulture);
                boost.attackSpeed = float.Parse(message[4], CultureInfo.InvariantCulture);

                defenseBoosts.Add(boost);
            }

            // Dragon message: dragon name and full x, y and z. If no prefab matches the name,
            // Instantiate fails and the catch logs it.
            if (message[0].Contains("Dragon"))
            {
                GameObject dragonPrefab = null;

                foreach (Dragon dragon in dragonsPlacement.allDragonsType)
                {
                    if (dragon.name == message[1])
                    {
                        dragonPrefab = dragon.prefab;
                        break;
                    }
                }

                GameObject dragon_ = Instantiate(dragonPrefab, GameObject.Find("BattleTerrain").transform);
                // Unlike buildings, y is taken from the message and only z is shifted by -300.
                dragon_.transform.position = new Vector3(float.Parse(message[2], CultureInfo.InvariantCulture), float.Parse(message[3], CultureInfo.InvariantCulture), float.Parse(message[4], CultureInfo.InvariantCulture) + -300);

                // The copy becomes a stationary defender: its Animator is removed, and it gets a
                // trigger collider, a MultiplayerDragon marked as defense, an audio source and a
                // gravity-free Rigidbody.
                dragon_.tag = "Multiplayer";
                Destroy(dragon_.GetComponent<Animator>());
                dragon_.AddComponent<BoxCollider>().isTrigger = true;
                MultiplayerDragon multiplayerDragon = dragon_.AddComponent<MultiplayerDragon>();
                multiplayerDragon.isADefenseDragon = true;
                dragon_.AddComponent<AudioSource>();
                Rigidbody rb = dragon_.AddComponent<Rigidbody>();
                rb.useGravity = false;

                // The boost is found by the identificationName of the dragon type named in
                // message[1]. If none is stored, indexing [0] throws and the catch logs it; the
                // dragon then stays spawned without a boost and is not added to
                // spawnedDefenseDragons.
                DragonBoost boost = defenseBoosts.Where(x => x.name == dragonsPlacement.allDragonsType.Find(d => d.name == message[1]).identificationName).ToList()[0];
                DragonIdentifier dragonToBeBoosted = dragon_.GetComponent<DragonIdentifier>();

                // The casts truncate, e.g. a health boost of 50.7 adds 50 to maxHealth; attack
                // speed is subtracted from attackDelay.
                dragonToBeBoosted.maxHealth += (int)boost.health;
                dragonToBeBoosted.damage += (int)boost.damage;
                dragonToBeBoosted.attackDelay -= boost.attackSpeed;

                print(JsonUtility.ToJson(boost));

                spawnedDefenseDragons.Add(dragon_.transform);
            }

            // Obstacle message: x and z, with z already shifted onto the battle island by the
            // sender, compared with each obstacle within 0.01. Matches store their place and are
            // parked at (1000, 1000, 1000); ExitGame moves back any obstacle above y 999.
            if (message[0].Contains("Obstacle"))
            {
                GameObject[] obstacles = GameObject.FindGameObjectsWithTag("Obstacle");

                foreach (GameObject obstacle in obstacles)
                {
                    if (Math.Abs(obstacle.transform.position.x - float.Parse(message[1], CultureInfo.InvariantCulture)) < 0.01f &&
                        Math.Abs(obstacle.transform.position.z - float.Parse(message[2], CultureInfo.InvariantCulture)) < 0.01f)
                    {
                        obstacle.GetComponent<ObstacleCost>().originalMatchPosition = obstacle.transform.position;
                        obstacle.transform.position = new Vector3(1000, 1000, 1000);
                    }
                }
            }

            // Once this value is set, Update can show the final result for a match that is already
            // Finished.
            if (message[0].Contains("Percentage"))
            {
                receivedPercentage = Mathf.Clamp(int.Parse(message[1]), 0, 100);
            }

            if (message[0].Contains("Name"))
            {
                enemyName = message[1];
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error while reading a multiplayer message: " + e.Message);
        }
    }

    /// <summary>
    /// Runs once per match: a repeated callback while already Connected returns early, so the base
    /// is not sent and the buttons are not built twice. The sends go out before the local setup.
    /// Boosts are sent before dragons because the receiver needs a dragon's boost stored before the
    /// dragon arrives.
    /// </summary>
    public void OnRoomConnected(string myPlayerName)
    {
        if (currentState == MatchState.Connected)
        {
            return;
        }

        currentState = MatchState.Connected;

        SendBuildings();
        SendRemovedObstacles();
        SendDragonBoosts();
        SendDragons();
        // The hall is handled like the castle: a copy is fought and counted as one destroyable
        // building, and the tagged original is hidden until ExitGame re-activates it.
        hiddenHall = GameObject.FindGameObjectWithTag("BattleHall");
        spawnedBuildings.Add(Instantiate(hiddenHall).transform);
        buildingsCount += 1;
        hiddenHall.SetActive(false);

        //camera config
        Camera.main.transform.GetComponent<TouchCamera>().target = new Vector3(0, 0, -300);
        TouchCamera.inBattle = true;
        antiInteraction.raycastTarget = false;

        HUDCanvas.SetActive(false);
        battleCanvas.SetActive(true);
        // Resets timeScale, which EndGame lowers to 0.5 and then 0.
        Time.timeScale = 1;

        All.soundsManager.SetBackgroundMusic(BackgroundMusic.Battle);
        All.dragonsUnionManager.RemoveBattleMessageFromDatabase();

        GameObject.Find("BattleShip").GetComponent<Animator>().SetTrigger("can");

        SendName();

        // Starting the first countdown here is what lets FixedUpdate begin counting, since it
        // ignores a zero timer.
        firstTimer = maxFirstTimer;

        // Spawn buttons go under battleCanvas child 0, child 0; Update ends the match when that
        // container is empty and no attacking dragon is alive.
        SetDragonsButtons();
        SetSupplyDropButton();
        SetBattleStandardButton();
        SetSpellsButtons();
    }

    /// <summary>
    /// Unblocks the UI, removes the pending battle message and marks the match Aborted.
    /// </summary>
    public void OnRoomFailedConnecting()
    {
        antiInteraction.raycastTarget = false;
        FindObjectOfType<DragonsUnionManager>().RemoveBattleMessageFromDatabase();
        currentState = MatchState.Aborted;
    }

    public void OnInvitationScreenCancelled()
    {
        Debug.Log("MultiPlayerManager: invitation screen cancelled.");
        currentState = MatchState.Aborted;
    }

    public void OnInvitationScreenError()
    {
        Debug.Log("MultiPlayerManager: error showing invitation screen.");
        currentState = MatchState.Aborted;

        floatingText.Create("Failed to join");
    }

    /// <summary>
    /// A room is requested only if at least one dragon is available; the state becomes Created
    /// right after the request, before any connection callback.
    /// </summary>
    public void CreateInvitationRoom()
    {
        if (allDragons.AvailableDragonsCount() > 0)
        {
            CreateGameWithInvitationScreen();
            currentState = MatchState.Created;
        }
        else
        {
            floatingText.Create("No dragons to fight with");
        }
    }

    public void CreateCompetitiveRoom()
    {
        if (allDragons.AvailableDragonsCount() > 0)
        {
            // The variant is the trophy band, e.g. 2350 trophies gives 2, and automatch pairs
            // players who ask for the same variant.
            CreateQuickGame(Mathf.FloorToInt(int.Parse(PlayerPrefs.GetString("Trophies")) / 1000f));
            currentState = MatchState.Created;
        }
        else
        {
            floatingText.Create("No dragons to fight with");
        }
    }

    public void OpenInbox()
    {
        PlayGamesMultiPlayer.AcceptFromInbox();
    }

    /// <summary>
    /// Applies penalties left by OnApplicationQuit: 50 trophies for quitting mid-match (QuitMatch)
    /// and 25 for quitting from the end screen (AfterquitMatch). Each flag is cleared after use,
    /// and both are checked, so two stored flags cost 75.
    /// </summary>
    public void Start()
    {
        inboxButton.SetActive(true);

        if (AdvancedPrefs.GetBool("QuitMatch"))
        {
            lostLastMatchCanvas.SetActive(true);
            lostLastMatchCanvas.transform.Find("Text").GetComponent<Text>().text = "-50";

            PlayerPrefs.SetString("Trophies", (int.Parse(PlayerPrefs.GetString("Trophies")) - 50).ToString());

            AdvancedPrefs.SetBool("QuitMatch", false);
        }

        if (AdvancedPrefs.GetBool("AfterquitMatch"))
        {
            lostLastMatchCanvas.SetActive(true);
            lostLastMatchCanvas.transform.Find("Text").GetComponent<Text>().text = "-25";

            PlayerPrefs.SetString("Trophies", (int.Parse(PlayerPrefs.GetString("Trophies")) - 25).ToString());

            AdvancedPrefs.SetBool("AfterquitMatch", false);
        }
    }

    /// <summary>
    /// Outside the training zone, refreshes the destruction text and checks the end conditions
    /// every frame.
    /// </summary>
    void Update()
    {
        if (!TrainingZoneManager.isInTrainingZone)
        {
            if (destroyedBuildings > 0)
            {
                // The shown percentage is floored, so 7 of 9 destroyed (77.7) reads 77%.
                destructionText.text = Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100) + "%";
            }
            else
            {
                destructionText.text = "0%";
            }

            // Full destruction or the second countdown running out ends the match, unless it is
            // already Finished or the room was left.
            if (Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100) >= 100 || secondTimerFinished)
            {
                if (currentState != MatchState.Finished && currentState != MatchState.Left)
                {
                    EndGame();
                }
            }

            // While Connected, the match also ends when every attacking dragon is dead and no
            // spawn button remains; defense dragons are skipped in the count.
            int validMultiplayerDragonCount = 0;
            if (currentState == MatchState.Connected)
            {
                foreach (Transform dragon in spawnedMultiplayerDragons)
                {
                    if (!dragon.GetComponent<MultiplayerDragon>().isADefenseDragon &&
                        dragon.GetComponent<DragonIdentifier>().currentHealth > 0)
                    {
                        validMultiplayerDragonCount += 1;
                    }
                }

                if (validMultiplayerDragonCount == 0 && battleCanvas.transform.GetChild(0).GetChild(0).childCount == 0)
                {
                    EndGame();
                }
            }

            // The end screen is refreshed each frame until finished is set. This happens while the
            // match is Finished and no simulation runs, once the opponent's percentage has arrived
            // or the time has run out.
            if (!CampaignManager.isInCampaign)
            {
                if (receivedPercentage != -100 || secondTimerFinished)
                {
                    if (currentState == MatchState.Finished && !finished && !PlayAreaManager.isSimulating)
                    {
                        SetEndCanvas();
                    }
                }
            }
        }

        // In a campaign, the camera is re-activated on every frame that its target sits at the
        // origin.
        if (CampaignManager.isInCampaign && Camera.main.transform.GetComponent<TouchCamera>().target == Vector3.zero)
        {
            Camera.main.transform.GetComponent<TouchCamera>().ActivateCamera();
        }
    }

    /// <summary>
    /// FixedUpdate runs on scaled time, so the countdown slows during the 0.5 slow motion after
    /// EndGame and halts at timeScale 0.
    /// </summary>
    void FixedUpdate()
    {
        if (!CampaignManager.isInCampaign)
        {
            if (firstTimer != 0)
            {
                firstTimer -= Time.fixedDeltaTime;
            }

            // When the first countdown passes below zero, it is marked done and the same field is
            // reloaded with the second countdown.
            if (firstTimer < 0 && !firstTimerFinished)
            {
                firstTimerFinished = true;

                firstTimer = maxSecondTimer;
            }

            // Second countdown over; Update sees secondTimerFinished and ends the match.
            if (firstTimer <= 0 && firstTimerFinished)
            {
                secondTimerFinished = true;
            }

            if (!firstTimerFinished)
            {
                timerText.text = Mathf.FloorToInt(firstTimer) + "s";
            }
            else
            {
                // The second countdown shows as minutes and seconds, e.g. 95.7 floors to 95 and
                // reads 1m 35s.
                timerText.text = (Mathf.FloorToInt(firstTimer) / 60) + "m " + (Mathf.FloorToInt(firstTimer) % 60) + "s";
            }
        }
    }

    /// <summary>
    /// Sent as 'Name:&lt;user&gt;'; since the receiver splits on colons, it keeps only the part of
    /// a name before any colon.
    /// </summary>
    void SendName()
    {
        SendReliableStringToAll("Name:" + Social.localUser.userName);
    }

    /// <summary>
    /// Sends each MultiplayerBuilding in the scene as 'Building:tag:x:z', with ':Upgraded' appended
    /// for upgraded farms and gem extractors. Only x and z are sent; the receiver fixes the height
    /// and shifts z.
    /// </summary>
    void SendBuildings()
    {
        MultiplayerBuilding[] multiplayerBuildings = FindObjectsOfType<MultiplayerBuilding>();

        foreach (MultiplayerBuilding building in multiplayerBuildings)
        {
            // Numbers go with a dot whatever the device's culture, as the receiver reads them.
            string message = "Building:" + building.transform.tag + ":" +
                building.transform.position.x.ToString(CultureInfo.InvariantCulture) + ":" + building.transform.position.z.ToString(CultureInfo.InvariantCulture);

            if (building.transform.tag == "Farm" && building.GetComponent<FarmIdentifier>().upgradedFarm)
            {
                message += ":Upgraded";
            }

            if (building.transform.tag == "GemsExtractor" && building.GetComponent<GemsextractorIdentifier>().upgradedGemsExtractor)
            {
                message += ":Upgraded";
            }

            SendReliableStringToAll(message);
        }
    }

    /// <summary>
    /// Sends every TrainingCampManager boost as 'Boost:name:health:damage:attackSpeed'.
    /// </summary>
    void SendDragonBoosts()
    {
        List<DragonBoost> dragonBoosts = FindObjectOfType<TrainingCampManager>().dragonBoosts;

        foreach (DragonBoost b in dragonBoosts)
        {
            SendReliableStringToAll("Boost:" + b.name + ":" + b.health.ToString(CultureInfo.InvariantCulture) + ":" + b.damage.ToString(CultureInfo.InvariantCulture) + ":" + b.attackSpeed.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Sends each habitat's dragons as 'Dragon:name:x:y:z:'. The spawn point is subtracted from the
    /// habitat's x and z and added to its y, e.g. habitat (10, 0, 20) with spawn point (2, 3, 4)
    /// sends 8:3:16. The trailing colon yields an empty field that the receiver drops.
    /// </summary>
    void SendDragons()
    {
        List<HabitatIdentifier> habitats = FindObjectsOfType<HabitatIdentifier>().ToList();

        foreach (HabitatIdentifier habitat in habitats)
        {
            List<HabitatDragon> dragons = habitat.allDragons;

            foreach (HabitatDragon dragon in dragons)
            {
                SendReliableStringToAll("Dragon:" + dragon.name + ":" +
                    (habitat.gameObject.transform.position.x - habitat.spawnPos[dragon.spawnPos].x).ToString(CultureInfo.InvariantCulture) + ":" +
                    (habitat.gameObject.transform.position.y + habitat.spawnPos[dragon.spawnPos].y).ToString(CultureInfo.InvariantCulture) + ":" +
                    (habitat.gameObject.transform.position.z - habitat.spawnPos[dragon.spawnPos].z).ToString(CultureInfo.InvariantCulture) + ":");
            }
        }
    }

    /// <summary>
    /// Sends each saved cleared-obstacle position with z already moved 300 down, so the receiver
    /// matches it against the battle island's obstacles without another shift.
    /// </summary>
    void SendRemovedObstacles()
    {
        SaveManager saveManager = FindObjectOfType<SaveManager>();

        foreach (SerializableVector3 obstacle in saveManager.obstaclesToDestroy)
        {
            SendReliableStringToAll("Obstacle:" + (obstacle.x).ToString(CultureInfo.InvariantCulture) + ":" + (obstacle.z - 300).ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// For every dragon type, counts owned dragons that are not breeding and whose parent is not
    /// tagged Park, and adds a button if there is any. isMasterDragon ends up holding the flag of
    /// the last matching dragon.
    /// </summary>
    void SetDragonsButtons()
    {
        foreach (Dragon dragon in dragonsPlacement.allDragonsType)
        {
            int count = 0;
            bool isMasterDragon = false;

            foreach (AllDragon allDragon in allDragons.allDragons)
            {
                if (dragon.name == allDragon.dragonName && !allDragon.isBreeding &&
                    allDragon.dragonGameobject.transform.parent.tag != "Park")
                {
                    count += 1;
                    isMasterDragon = allDragon.dragonGameobject.GetComponent<DragonIdentifier>().isAMasterDragon;
                }
            }

            if (count > 0)
            {
                GameObject spawnedButton = Instantiate(spawnButtonPrefab, battleCanvas.transform.GetChild(0).GetChild(0));
                spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;

                // Ordinary types show 'x' and the count; a master dragon gets no count text, a
                // count of -5 and a centred image.
                if (!isMasterDragon)
                {
                    spawnedButton.transform.Find("Text").GetComponent<Text>().text = ("x" + count);
                    spawnedButton.GetComponent<DragonButton>().count = count;
                }
                else
                {
                    spawnedButton.transform.Find("Text").GetComponent<Text>().text = "";
                    spawnedButton.GetComponent<DragonButton>().count = -5;
                    spawnedButton.GetComponent<RectTransform>().transform.Find("Image").localPosition = new Vector3(0, 0, 0);
                }

                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);

                // A click plays the UI sound, then selects this dragon; foreach gives each closure
                // its own dragon variable.
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ResizeSpawnButton(spawnedButton, dragon);
                });
            }
        }
    }

    /// <summary>
    /// A supply-drop button appears when the DonatedDragon preference holds any text; clicking
    /// selects a bare Dragon named SupplyDrop, with a button count of 1.
    /// </summary>
    void SetSupplyDropButton()
    {
        if (PlayerPrefs.GetString("DonatedDragon") != "")
        {
            GameObject spawnedButton = Instantiate(spawnButtonPrefab, battleCanvas.transform.GetChild(0).GetChild(0));
            spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = supplyDropIcon;
            spawnedButton.GetComponent<DragonButton>().count = 1;

            spawnedButton.GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);

            spawnedButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                Dragon dragon = new Dragon();
                dragon.name = "SupplyDrop";

                ResizeSpawnButton(spawnedButton, dragon);
            });
        }
    }

    /// <summary>
    /// Same pattern for the battle standard, shown when its stored count is above zero.
    /// </summary>
    void SetBattleStandardButton()
    {
        if (PlayerPrefs.GetInt("BattleStandard") > 0)
        {
            GameObject spawnedButton = Instantiate(spawnButtonPrefab, battleCanvas.transform.GetChild(0).GetChild(0));
            spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = battleStandardIcon;
            spawnedButton.GetComponent<DragonButton>().count = 1;

            spawnedButton.GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
            spawnedButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                Dragon dragon = new Dragon();
                dragon.name = "BattleStandard";

                ResizeSpawnButton(spawnedButton, dragon);
            });
        }
    }

    /// <summary>
    /// For each spell, counts the finished entries (remainingTime at or below zero) with that name
    /// in the spell factory's production list, and adds a button showing that count. With no
    /// factory in the scene, the method returns before adding any spell button.
    /// </summary>
    void SetSpellsButtons()
    {
        foreach (Spell spell in FindObjectOfType<SpellsManager>().allSpells)
        {
            SpellFactoryIdentifier spellFactory = FindObjectOfType<SpellFactoryIdentifier>();

            if (spellFactory == null)
            {
                return;
            }

            int count = 0;
            foreach (Spell spellToBeChanneled in spellFactory.spellsInProduction)
            {
                if (spell.name == spellToBeChanneled.name && spellToBeChanneled.remainingTime <= 0)
                {
                    count += 1;
                }
            }

            if (count > 0)
            {
                GameObject spawnedButton = Instantiate(spawnButtonPrefab, battleCanvas.transform.GetChild(0).GetChild(0));
                spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = spell.icon;
                spawnedButton.transform.Find("Text").GetComponent<Text>().text = "x" + count;
                spawnedButton.GetComponent<DragonButton>().count = count;
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ResizeSpellButton(spawnedButton, spell);
                });
            }
        }
    }

    /// <summary>
    /// Normally selects the dragon: every sibling button goes back to scale 1, this one grows to
    /// 1.1, and the spell selection is cleared. A button whose count is -10 fires a master dragon's
    /// ability at once instead, and the button is destroyed.
    /// </summary>
    public void ResizeSpawnButton(GameObject button, Dragon dragon)
    {
        if (button.GetComponent<DragonButton>().count != -10)
        {
            foreach (Transform child in button.transform.parent)
            {
                child.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }

            button.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1);

            selectedDragon = dragon;
            selectedSpell = null;
            selectedButton = button;
        }
        else
        {
            // && binds tighter than ||, so other dragons always fire; SunDragon needs the Moon
            // object above y 50, and MoonDragon needs the Sun object above y 50. Otherwise the
            // player is told which one is shining.
            if (dragon.identificationName != "SunDragon" && dragon.identificationName != "MoonDragon" ||
                dragon.identificationName == "SunDragon" && GameObject.Find("Moon").transform.position.y > 50 ||
                dragon.identificationName == "MoonDragon" && GameObject.Find("Sun").transform.position.y > 50)
            {
                GameObject.Find(dragon.identificationName).GetComponent<MasterDragonController>().DoAbility();
                Destroy(button);
            }
            else
            {
                if (dragon.identificationName == "SunDragon")
                {
                    floatingText.Create("The moon is shining");
                }
                else
                {
                    floatingText.Create("The sun is shining");
                }
            }
        }
    }

    /// <summary>
    /// Same selection as for dragons: siblings reset to scale 1, this button grows to 1.1, and the
    /// dragon selection is cleared.
    /// </summary>
    public void ResizeSpellButton(GameObject button, Spell spell)
    {
        foreach (Transform child in button.transform.parent)
        {
            child.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        button.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1);

        selectedSpell = spell;
        selectedDragon = null;
        selectedButton = button;
    }

    /// <summary>
    /// Outside a campaign, sends this side's percentage. Then marks the match Finished, hides the
    /// spawn bar and slows time to half before EndGameCoroutine freezes it.
    /// </summary>
    public void EndGame()
    {
        if (!CampaignManager.isInCampaign)
        {
            SendReliableStringToAll("Percentage:" + Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100));
        }

        currentState = MatchState.Finished;

        battleCanvas.SetActive(false);

        Time.timeScale = 0.5f;

        StartCoroutine(EndGameCoroutine());
    }

    private IEnumerator EndGameCoroutine()
    {
        // Waits in real time, since timeScale is 0.5 here and 0 afterwards.
        yield return new WaitForSecondsRealtime(2.0f);
        Time.timeScale = 0;
        endCanvas.SetActive(true);

        if (!CampaignManager.isInCampaign && !finished)   // not again if the opponent's percentage already ended it
        {
            SetEndCanvas();
        }
        else if (CampaignManager.isInCampaign)
        {
            // The campaign result is 1 only when every counted building is destroyed.
            if (buildingsCount == destroyedBuildings)
            {
                CampaignManager.campaignResult = 1;
            }
            else
            {
                CampaignManager.campaignResult = 0;
            }

            FindObjectOfType<CampaignManager>().EndGame();
        }
    }

    /// <summary>
    /// Fills the end screen. Names of ten or more characters are cut to ten plus '...'. Until the
    /// opponent's percentage arrives, it shows waiting placeholders with the exit button disabled
    /// and settles nothing.
    /// </summary>
    void SetEndCanvas()
    {
        if (Social.localUser.userName.Length >= 10)
        {
            endCanvas.transform.Find("Player_0").GetComponent<Text>().text = Social.localUser.userName.Substring(0, 10) + "...";
        }
        else
        {
            endCanvas.transform.Find("Player_0").GetComponent<Text>().text = Social.localUser.userName;
        }

        Text myDestruction = endCanvas.transform.Find("PlayerPercentage_0").GetComponent<Text>();
        int myPercentage = Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100);
        myDestruction.text = myPercentage + "%";

        if (enemyName.Length >= 10)
        {
            endCanvas.transform.Find("Player_1").GetComponent<Text>().text = enemyName.Substring(0, 10) + "...";
        }
        else
        {
            endCanvas.transform.Find("Player_1").GetComponent<Text>().text = enemyName;
        }

        if (receivedPercentage == -100)
        {
            endCanvas.transform.Find("Title").GetComponent<Text>().text = "Waiting for opponent";
            endCanvas.transform.Find("PlayerPercentage_1").GetComponent<Text>().text = "...%";
            endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "...";
            endCanvas.transform.Find("MoneyEarned").GetComponent<Text>().text = "...";

            endCanvas.transform.Find("ExitButton").GetComponent<Button>().interactable = false;
        }
        else
        {
            endCanvas.transform.Find("PlayerPercentage_1").GetComponent<Text>().text = receivedPercentage + "%";

            endCanvas.transform.Find("ExitButton").GetComponent<Button>().interactable = true;

            // A win earns half this side's percentage and a loss costs half the opponent's, both
            // with integer division: 75% against 40% gives +37, 30% against 61% gives -30, and
            // equal values give 0.
            int gainedTrophies = 0;

            if (Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100) > receivedPercentage)
            {
                gainedTrophies = Mathf.FloorToInt((Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100) / 2));

                endCanvas.transform.Find("Title").GetComponent<Text>().text = "Victory";
                endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "+" + gainedTrophies;

                PlayerPrefs.SetInt("BattleWon", PlayerPrefs.GetInt("BattleWon") + 1);

                PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_FIRST_VICTORY");
                PlayGamesManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_VICTORIES");
            }

            if (Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100) < receivedPercentage)
            {
                gainedTrophies = -Mathf.FloorToInt(receivedPercentage / 2);

                endCanvas.transform.Find("Title").GetComponent<Text>().text = "Defeat";
                endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "-" + Mathf.Abs(gainedTrophies);
            }

            if (Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100) == receivedPercentage)
            {
                gainedTrophies = 0;

                endCanvas.transform.Find("Title").GetComponent<Text>().text = "Draw";
                endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "+0";
            }

            // Invitation matches keep the outcome title but change no trophies.
            if (!isAutoMatch)
            {
                endCanvas.transform.Find("TrophiesEarned").GetComponent<Text>().text = "+0";
                gainedTrophies = 0;
            }

            // Trophies are stored as a string and floored at 0 after the change.
            PlayerPrefs.SetString("Trophies", (int.Parse(PlayerPrefs.GetString("Trophies")) + gainedTrophies).ToString());

            if (int.Parse(PlayerPrefs.GetString("Trophies")) < 0)
            {
                PlayerPrefs.SetString("Trophies", 0 + "");
            }

            // Any other connected participant who did not come through automatch unlocks the
            // friend-match achievement.
            var participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
            foreach (var participant in participants)
            {
                if (!participant.ParticipantId.Equals(PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId) &&
                    !participant.IsAutomatch)
                {
                    PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_FRIEND_MATCH");
                }
            }

            // From here on, Update and EndGameCoroutine no longer rebuild the end screen.
            finished = true;

            PlayGamesManager.PostScore("YOUR_LEADERBOARD_ID_TROPHIES", int.Parse(PlayerPrefs.GetString("Trophies")));
        }
    }

    /// <summary>
    /// Outside a campaign, leaves the room and sets every piece of match state back to its starting
    /// value, since the static fields outlive the match.
    /// </summary>
    public void ExitGame()
    {
        if (!CampaignManager.isInCampaign)
        {
            LeaveRoom();

            TouchCamera.inBattle = false;
            finished = false;

            currentState = MatchState.Left;
            firstTimer = 0;
            firstTimerFinished = false;
            secondTimerFinished = false;
            buildingsCount = 0;
            destroyedBuildings = 0;
            defenseBoosts = new List<DragonBoost>();
            selectedDragon = null;
            selectedSpell = null;
            selectedButton = null;
            receivedPercentage = -100;
            enemyName = "Player 2";

            HUDCanvas.SetActive(true);
            battleCanvas.SetActive(false);
            endCanvas.SetActive(false);

            // Destroys received buildings, the hall and castle copies, and all dragons, each
            // dragon's MultiplayerDragon pool first; objects tagged Prop go too.
            spawnedBuildings.ForEach(building =>
            {
                Destroy(building.gameObject);
            });

            foreach (Transform dragon in spawnedDefenseDragons.Union(spawnedMultiplayerDragons))
            {
                if (dragon != null)
                {
                    Destroy(dragon.GetComponent<MultiplayerDragon>().pool);
                    Destroy(dragon.gameObject);
                }
            }

            GameObject.FindGameObjectsWithTag("Prop").ToList().ForEach(prop =>
            {
                Destroy(prop);
            });

            // Obstacles parked at y 1000 by an Obstacle message go back to their stored place.
            GameObject[] obstacles = GameObject.FindGameObjectsWithTag("Obstacle");
            foreach (GameObject obstacle in obstacles)
            {
                if (obstacle.transform.position.y > 999)
                {
                    obstacle.transform.position = obstacle.GetComponent<ObstacleCost>().originalMatchPosition;
                }
            }

            // The lists are replaced after their objects have been destroyed.
            spawnedBuildings = new List<Transform>();
            spawnedDefenseDragons = new List<Transform>();
            spawnedMultiplayerDragons = new List<Transform>();
            if (hiddenCastleRuin != null) hiddenCastleRuin.SetActive(true);   // the next battle looks it up by name
            if (hiddenHall != null) hiddenHall.SetActive(true);   // OnRoomConnected and the campaign look it up by tag

            Time.timeScale = 1;
            All.soundsManager.SetBackgroundMusic(BackgroundMusic.Normal);

            GameObject.Find("BattleShip").GetComponent<Animator>().SetTrigger("exit");
            Camera.main.transform.GetComponent<TouchCamera>().target = new Vector3(0.5f, 0, 0);

            // Clears the spawn bar so the next match builds its buttons in an empty container.
            foreach (Transform child in battleCanvas.transform.GetChild(0).GetChild(0))
            {
                Destroy(child.gameObject);
            }

            // Shows the new-rank screen when the rank differs from the one stored last time, then
            // stores the current one.
            Rank rank = FindObjectOfType<RanksManager>().myRank;

            if (rank.name != PlayerPrefs.GetString("LastRank"))
            {
                newRankCanvas.SetActive(true);
                newRankCanvas.transform.Find("Image").GetComponent<Image>().sprite = rank.icon;
                newRankCanvas.transform.Find("Text").GetComponent<Text>().text = rank.name;
            }

            PlayerPrefs.SetString("LastRank", rank.name);

            StartCoroutine(All.dragonsUnionManager.UpdateUserTrophies());
        }
        else
        {
            FindObjectOfType<CampaignManager>().ExitCampaign();
        }
    }

    /// <summary>
    /// Quitting mid-match sends the current percentage and sets QuitMatch; quitting from the end
    /// screen does the same but sets AfterquitMatch. Start charges the matching penalty on the next
    /// launch.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!CampaignManager.isInCampaign)
        {
            if (currentState == MatchState.Connected)
            {
                SendReliableStringToAll("Percentage:" + Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100));

                AdvancedPrefs.SetBool("QuitMatch", true);
            }

            if (currentState == MatchState.Finished)
            {
                SendReliableStringToAll("Percentage:" + Mathf.FloorToInt((destroyedBuildings / buildingsCount) * 100));

                AdvancedPrefs.SetBool("AfterquitMatch", true);
            }
        }
    }
}
