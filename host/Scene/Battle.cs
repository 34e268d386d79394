// The battle area of the scene (jobs 19, 21-24): the battle island ("BattleTerrain" with its slots at z -330..-270,
// the "BattleHall", "DragonsUnionCastle_Ruin_Battle", "BattleShip", the waypoints "Target1"/"Target2", "Sun"/"Moon"),
// MultiplayerManager with the battle, end, lost-match and new-rank canvases, CampaignManager and its prefabs, the
// training zone with its practice targets, the battle shop, the daily rewards and the ranks, the play area, and the
// battle parts of the other areas' prefabs (MultiplayerBuilding on the shop's buildings, the dragons' bullets, the
// spells' effects, the battle standard).
//
// Heights: the battle slots' tops are at y 3.25 (the goblins stand 1.75 under the buildings, which are put at y 5.01);
// the dropped dragons fall onto them. Taps: "tap BattleTerrain/D4/Slot" (columns A..G are x -30..30, rows 1..7 are
// z -330..-270), "tap TrainingZone/Pad2/Slot", "tap PlayArea/Left".
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static MultiplayerManager multiplayerManager;
    public static CampaignManager campaignManager;
    public static TrainingZoneManager trainingZoneManager;
    public static BattleShopManager battleShopManager;
    public static RewardsManager rewardsManager;
    public static PlayAreaManager playAreaManager;
    public static GameObject battleMenuCanvas, battleCanvas, battleEndCanvas, campaignCanvas, trainingZoneCanvas,
        battleShopCanvas, battleShopConfirmCanvas, rewardsCanvas, playAreaCanvas, battleHall;

    static GameObject battleSpawnButton, battleExplosion, battleFractured;

    static partial void BuildBattle()
    {
        battleExplosion = BattleFx("ExplosionParticles");
        battleFractured = BattleFracture("FracturedBuilding");
        BuildBattleIsland();
        BuildMultiplayerManager();
        BuildCampaign();
        BuildTrainingZone();
        BuildBattleShop();
        BuildRewardsAndRanks();
        BuildPlayArea();
        BuildBattleMenu();
        WireBattleBuildings();
        WireBattleDragons();
        WireBattleSpells();
    }

    // ---- small helpers ----

    /// <summary>A particle effect prefab (it plays when made).</summary>
    static GameObject BattleFx(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<ParticleSystem>();
        return prefab;
    }

    /// <summary>A broken copy that flies apart: tagged "Prop", so the end of a battle sweeps it away.</summary>
    static GameObject BattleFracture(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.tag = "Prop";
        prefab.AddComponent<FracturedObject>();
        return prefab;
    }

    /// <summary>A mesh, and a box of that size (none for a fighter: the battle gives it its own box).</summary>
    static GameObject BattleMesh(GameObject go, Vector3? size)
    {
        go.AddComponent<MeshFilter>().mesh = new Mesh { name = go.name };
        go.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = go.name };
        if (size.HasValue) go.AddComponent<BoxCollider>().size = size.Value;
        return go;
    }

    static MultiplayerBuilding Destructible(GameObject go, int health)
    {
        var building = go.AddComponent<MultiplayerBuilding>();
        building.maxHealth = health;
        building.explosionParticlesPrefab = battleExplosion;
        building.fracturedBuilding = battleFractured;
        return building;
    }

    // ---- the battle island ----

    static void BuildBattleIsland()
    {
        var terrain = Obj("BattleTerrain");
        terrain.transform.position = new Vector3(0, 0, -300);
        var ground = terrain.AddComponent<BoxCollider>();
        ground.center = new Vector3(0, 1.6f, 0);
        ground.size = new Vector3(160, 3.2f, 120);

        // A 7 x 7 grid of slots on the 10-unit cells of the campaign's generator.
        var slots = new Dictionary<string, Transform>();
        for (int i = 0; i < 7; i++)
            for (int j = 0; j < 7; j++)
            {
                string cell = (char)('A' + i) + (j + 1).ToString();
                var holder = Obj(cell, terrain.transform);
                holder.transform.localPosition = new Vector3(-30 + 10 * i, 0, -30 + 10 * j);
                var slot = Obj("Slot", holder.transform);
                slot.tag = "Slot";
                slot.transform.localPosition = new Vector3(0, 2.75f, 0);
                slot.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
                slot.AddComponent<MeshFilter>();
                slot.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "Grass_1" };
                slots[cell] = slot.transform;
            }

        // The town's obstacles, mirrored 300 units south (a match's "Obstacle" messages move them away), each under the
        // slot of its cell (the campaign hides the obstacle under a slot that it builds on).
        int n = 0;
        if (townSlots != null)
            foreach (var townSlot in townSlots)
                foreach (Transform child in townSlot)
                {
                    if (!child.CompareTag("Obstacle")) continue;
                    Vector3 p = child.position;
                    int i = Mathf.Clamp(Mathf.RoundToInt((p.x + 30) / 10f), 0, 6), j = Mathf.Clamp(Mathf.RoundToInt((p.z - 300 + 330) / 10f), 0, 6);
                    var obstacle = Obj("BattleObstacle_" + (++n), slots[(char)('A' + i) + (j + 1).ToString()]);
                    obstacle.tag = "Obstacle";
                    obstacle.transform.position = new Vector3(p.x, 4.5f, p.z - 300);
                    BattleMesh(obstacle, new Vector3(4, 4, 4));
                    obstacle.AddComponent<ObstacleCost>();
                }

        // The opponent's hall (a match attacks it; the campaign hides it) and the clans' castle ruin.
        battleHall = Obj("BattleHall");
        battleHall.tag = "BattleHall";
        battleHall.transform.position = new Vector3(0, 5, -325);
        BattleMesh(battleHall, new Vector3(8, 4, 8));
        Destructible(battleHall, 400);

        var ruin = Obj("DragonsUnionCastle_Ruin_Battle");
        ruin.transform.position = new Vector3(-45, 5, -285);
        BattleMesh(ruin, new Vector3(6, 4, 6));
        CastleParts(ruin, BattleFx("BattleCastleFireworks"));

        Obj("BattleShip").AddComponent<Animator>();
        Obj("Target1").transform.position = new Vector3(40, 4, -300);
        Obj("Target2").transform.position = new Vector3(50, 4, -300);
        foreach (var body in new[] { "Sun", "Moon" })
        {
            var sky = Obj(body);
            sky.transform.position = new Vector3(0, 100, -300);
            sky.AddComponent<Animator>();
        }
    }

    // ---- MultiplayerManager: the battle and end canvases ----

    static void BuildMultiplayerManager()
    {
        var go = Obj("MultiplayerManager");
        go.tag = "MultiplayerManager";
        var m = multiplayerManager = go.AddComponent<MultiplayerManager>();
        m.levelsManager = levelsManager;
        m.buildingPlacement = buildingPlacement;
        m.dragonsPlacement = dragonsPlacement;
        m.allDragons = allDragons;
        m.floatingText = floatingText;
        m.HUDCanvas = hudCanvas;

        // The spawn button: its image, its count; a DragonButton keeps the count.
        battleSpawnButton = DragonButtonPrefab("SpawnButton");
        battleSpawnButton.AddComponent<DragonButton>();
        m.spawnButtonPrefab = battleSpawnButton;
        m.supplyDropIcon = Icon("SupplyDropIcon");
        m.battleStandardIcon = Icon("BattleStandardIcon");

        // The bars over a fighter: a world canvas whose child 0 is the filled image.
        foreach (var bar in new[] { "HealthBar", "ShieldBar" })
        {
            var prefab = Engine.Prefab(bar);
            prefab.AddComponent<RectTransform>();
            Ui("Bar", prefab.transform).AddComponent<Image>();
            if (bar == "HealthBar") m.healthBarPrefab = prefab; else m.shieldBarPrefab = prefab;
        }

        // The battle canvas: child 0/0 holds the spawn buttons, then the timer, the destruction and the surrender.
        battleCanvas = Ui("BattleCanvas", canvas, false);
        Ui("Content", Ui("Dragons", battleCanvas.transform).transform);
        m.timerText = Label("Timer", battleCanvas.transform, "0s");
        m.destructionText = Label("Destruction", battleCanvas.transform, "0%");
        Btn("SurrenderButton", battleCanvas.transform, () => multiplayerManager.EndGame());
        m.battleCanvas = battleCanvas;
        buildingMenu.battleCanvas = battleCanvas;

        battleEndCanvas = Ui("EndCanvas", canvas, false);
        Label("Title", battleEndCanvas.transform);
        Ui("Image", battleEndCanvas.transform).AddComponent<Image>();
        foreach (var label in new[] { "Player_0", "PlayerPercentage_0", "Player_1", "PlayerPercentage_1", "TrophiesEarned", "MoneyEarned" })
            Label(label, battleEndCanvas.transform);
        Btn("ExitButton", battleEndCanvas.transform, () => multiplayerManager.ExitGame());
        m.endCanvas = battleEndCanvas;

        var lost = Ui("LostLastMatchCanvas", canvas, false);
        Label("Text", lost.transform);
        CloseButton(lost);
        m.lostLastMatchCanvas = lost;
        var newRank = Ui("NewRankCanvas", canvas, false);
        Ui("Image", newRank.transform).AddComponent<Image>();
        Label("Text", newRank.transform);
        CloseButton(newRank);
        m.newRankCanvas = newRank;
        m.antiInteraction = Ui("AntiInteraction", canvas).AddComponent<Image>();
    }

    // ---- the campaign ----

    static void BuildCampaign()
    {
        var c = campaignManager = Obj("CampaignManager").AddComponent<CampaignManager>();
        c.HUDCanvas = hudCanvas;
        c.battleCanvas = battleCanvas;
        c.endCanvas = battleEndCanvas;
        c.spawnButtonPrefab = battleSpawnButton;
        c.battleIcon = Icon("BattleIcon");
        c.trophiesIcon = Icon("TrophiesIcon");

        // Child 0 "AntiInteract", child 1 "Animator" (CanvasAnimator), then what OpenCanvas finds.
        campaignCanvas = Ui("CampaignCanvas", canvas, false);
        Ui("AntiInteract", campaignCanvas.transform);
        Ui("Animator", campaignCanvas.transform).AddComponent<Animator>();
        campaignCanvas.AddComponent<CanvasAnimator>();
        Label("Description", campaignCanvas.transform, "Attack the goblins' village");
        c.levelAndRewardsText = Label("LevelAndReward", campaignCanvas.transform);
        Btn("BattleButton", campaignCanvas.transform, () => campaignManager.EnterCampaign());
        Label("BattlePoints", campaignCanvas.transform).gameObject.AddComponent<BattlePointsText>();
        Label("Level100", campaignCanvas.transform, "All levels done", false);
        CloseButton(campaignCanvas);
        c.campaignCanvas = campaignCanvas;

        // The village (a building), its goblins (defenders), and the habitats whose dragons defend them. A building's
        // box holds the point 5.01 high over its cell, where it stands; the goblins stand 1.75 lower, on the slots.
        c.goblinVillage = BattleMesh(Engine.Prefab("GoblinVillage"), new Vector3(8, 4, 8));
        Destructible(c.goblinVillage, 150);
        var goblin = BattleMesh(Engine.Prefab("Goblin"), null);
        goblin.AddComponent<Animator>();
        var g = goblin.AddComponent<DragonIdentifier>();
        g.maxHealth = 60;
        g.damage = 4;
        g.speed = 4;
        g.attackDistance = 6;
        g.attackDelay = 1.5f;
        g.attackType = AttackType.Near;
        c.goblin = goblin;

        foreach (var habitat in new[] { "FireHabitat:1", "WaterHabitat:4" })
        {
            var parts = habitat.Split(':');
            var prefab = BattleMesh(Engine.Prefab(parts[0]), new Vector3(6, 4, 6));
            Destructible(prefab, 200);
            var h = prefab.AddComponent<HabitatIdentifier>();
            h.maxMoney = 1;
            // Inside the habitat's box: a defender is a trigger until it walks out, then it falls.
            h.spawnPos = new[] { new Vector3(-2, -1, 0), new Vector3(0, -1, 2), new Vector3(2, -1, 0) };
            c.campaignHabitats.Add(new CampaignHabitat { prefab = prefab, firstLevel = int.Parse(parts[1]) });
        }

        var camp = BattleMesh(Engine.Prefab("CampaignTrainingCamp"), new Vector3(6, 4, 6));
        Destructible(camp, 250);
        var campParticles = Obj("Particles", camp.transform).AddComponent<ParticleSystem>();
        var main = campParticles.main;
        main.playOnAwake = false;
        c.trainingCamp = camp;
        c.dragonStatue = BattleMesh(Engine.Prefab("CampaignDragonStatue"), new Vector3(4, 4, 4));
        c.path = BattleMesh(Engine.Prefab("CampaignPath"), new Vector3(10, 0.2f, 10));
    }

    // ---- the training zone: pads to drop dragons on, two practice targets ----

    static void BuildTrainingZone()
    {
        var t = trainingZoneManager = Obj("TrainingZoneManager").AddComponent<TrainingZoneManager>();
        t.HUDCanvas = hudCanvas;
        t.spawnButtonPrefab = battleSpawnButton;
        t.deathParticles = BattleFx("DeathParticles");
        t.trainingCampCanvas = trainingCampManager != null ? trainingCampManager.trainingCampCanvas : buildingMenu.trainingCampCanvas;
        if (t.trainingCampCanvas != null)
            Btn("TrainingZoneButton", t.trainingCampCanvas.transform, () => trainingZoneManager.EnterTrainingZone());

        trainingZoneCanvas = Ui("TrainingZoneCanvas", canvas, false);
        t.content = Ui("Content", Ui("Dragons", trainingZoneCanvas.transform).transform).transform;
        Btn("KillAllButton", trainingZoneCanvas.transform, () => trainingZoneManager.KillAllDragons());
        Btn("ExitButton", trainingZoneCanvas.transform, () => trainingZoneManager.ExitTrainingZone());
        t.trainingZoneCanvas = trainingZoneCanvas;

        // The zone lies 300 units north. In the training zone a bullet ends on anything but its shooter, a bullet or
        // a dragon, so the dragons stand on a ground named for them, and the pads that taps hit ("Slot") are
        // triggers high enough over it for the dragons to fall through and for their shots to pass under.
        var zone = Obj("TrainingZone");
        zone.transform.position = new Vector3(0, 0, 300);
        var ground = Obj("DragonsTrainingGround", zone.transform);
        var box = ground.AddComponent<BoxCollider>();
        box.center = new Vector3(0, -5, 0);
        box.size = new Vector3(80, 10, 80);
        for (int i = 0; i < 3; i++)
        {
            var pad = Obj("Pad" + (i + 1), zone.transform);
            pad.transform.localPosition = new Vector3(-15 + 15 * i, 0, -15);
            var slot = Obj("Slot", pad.transform);
            slot.transform.localPosition = new Vector3(0, 4.5f, 0);
            var padBox = slot.AddComponent<BoxCollider>();
            padBox.size = new Vector3(8, 0.2f, 8);
            padBox.isTrigger = true;
        }
        var targets = new List<Transform>();
        foreach (var target in new[] { "RangeTarget", "DPSTarget" })
        {
            var go = BattleMesh(Obj(target, zone.transform), new Vector3(2, 3, 2));
            go.transform.localPosition = new Vector3(target == "RangeTarget" ? -8 : 8, 1.5f, 12);
            var building = Destructible(go, 100000);
            building.canBeDestroyed = false;
            go.AddComponent<PracticeTargetController>().targetType = target == "RangeTarget" ? 0 : 1;
            var info = Ui("InfoCanvas", go.transform);
            Label("Text", Ui("Resizer", info.transform).transform);
            Label("Text", Ui("Resizer2", info.transform).transform);
            targets.Add(go.transform);
        }
        buildingMenu.trainingTargets = targets;
    }

    // ---- the battle shop ----

    static void BuildBattleShop()
    {
        var s = battleShopManager = Obj("BattleShopManager").AddComponent<BattleShopManager>();
        s.allBattleItems.Add(new BattleItem { name = "Coins", cost = 10 });
        s.allBattleItems.Add(new BattleItem { name = "Gems", cost = 25 });
        s.allBattleItems.Add(new BattleItem { name = "Dragons Book", cost = 15 });
        s.allBattleItems.Add(new BattleItem { name = "Battle Standard", cost = 5 });
        s.allBattleItems.Add(new BattleItem { name = "Chicken Dragon", cost = 100, permanent = true });
        s.allBattleItems.Add(new BattleItem { name = "Battle Statue", cost = 5000 });
        s.allBattleItems.Add(new BattleItem { name = "Fire Hall", cost = 200, permanent = true });

        battleShopCanvas = Ui("BattleShopCanvas", canvas, false);
        Label("BattlePoints", battleShopCanvas.transform).gameObject.AddComponent<BattlePointsText>();
        var list = Ui("Content", Ui("ItemList", battleShopCanvas.transform).transform).transform;
        foreach (var item in s.allBattleItems)
        {
            string name = item.name;
            var button = Btn(name.Replace(" ", "") + "Button", list, () => battleShopManager.OpenConfirm(name));
            Label("Text", button.transform, name + ": " + item.cost);
            Btn("Info", button.transform);
        }
        CloseButton(battleShopCanvas);
        s.battleShopCanvas = battleShopCanvas;

        battleShopConfirmCanvas = Ui("BattleShopConfirmCanvas", canvas, false);
        Label("Text", battleShopConfirmCanvas.transform);
        Btn("ConfirmButton", battleShopConfirmCanvas.transform);
        CloseButton(battleShopConfirmCanvas);
        s.confirmCanvas = battleShopConfirmCanvas;
    }

    // ---- daily rewards and ranks ----

    static void BuildRewardsAndRanks()
    {
        var r = rewardsManager = Obj("RewardsManager").AddComponent<RewardsManager>();
        rewardsCanvas = Ui("RewardsCanvas", canvas, false);
        r.rewards = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            int id = i;
            var reward = Btn("Reward" + i, rewardsCanvas.transform, () => rewardsManager.GetReward(id));
            reward.interactable = false;   // as RefreshRewards leaves a chest not won yet
            reward.gameObject.AddComponent<Animator>();
            var icon = Ui("Icon", reward.transform, false);
            icon.AddComponent<Image>();
            if (i == 2) Ui("Icon", icon.transform).AddComponent<Image>();
            r.rewards[i] = reward.gameObject;
        }
        r.refreshingText = Label("RefreshingText", rewardsCanvas.transform);
        r.brokenAxeIcon = Icon("BrokenAxeIcon");
        CloseButton(rewardsCanvas);

        // The mark on the HUD's battle button while a won battle's reward waits.
        var mark = Ui("NewReward", tutorialManager.battleButton.transform);
        mark.AddComponent<Image>();
        Ui("Icon", mark.transform).AddComponent<Image>();
        mark.AddComponent<NewReward>();

        var ranks = ranksManager;
        ranks.allRanks.Clear();
        // A first launch starts with 300 trophies, in "Silver I" (SetMoney stores it as the last rank seen).
        string[] names = { "Bronze", "Silver I", "Silver II", "Gold", "Legend" };
        int[] limits = { 0, 300, 600, 1000, 2000, 1000000 };
        for (int i = 0; i < names.Length; i++)
            ranks.allRanks.Add(new Rank
            {
                name = names[i], icon = Icon(names[i].Replace(" ", "") + "RankIcon"), color = Color.white, rewardPerMatch = 5 + 5 * i,
                minimumTrophies = limits[i], maximumTrophies = limits[i + 1],
            });
    }

    // ---- the play area: duels between dragon types ----

    static void BuildPlayArea()
    {
        var area = Obj("PlayArea");
        area.transform.position = new Vector3(-300, 0, 0);
        var box = Obj("Slot", area.transform).AddComponent<BoxCollider>();   // a slot: the skeletons rise on touching one
        box.center = new Vector3(0, -5, 0);
        box.size = new Vector3(80, 10, 80);
        Obj("Left", area.transform).transform.localPosition = new Vector3(-10, 0, 0);
        Obj("Right", area.transform).transform.localPosition = new Vector3(10, 0, 0);

        var p = playAreaManager = Obj("PlayAreaManager").AddComponent<PlayAreaManager>();
        p.playArea = area;
        p.HUDCanvas = hudCanvas;
        p.dragonsPlacement = dragonsPlacement;
        p.allDragons = allDragons;
        p.buttonPrefab = battleSpawnButton;
        p.firstSimulationSpawnPosition = new Vector3(-310, 0, 0);
        p.secondSimulationSpawnPosition = new Vector3(-290, 0, 0);
        p.simulationCanvas = Ui("SimulationCanvas", canvas, false);

        playAreaCanvas = Ui("PlayAreaCanvas", canvas, false);
        p.dragonsList = Ui("DragonsList", playAreaCanvas.transform);
        p.defendersText = Label("DefendersText", playAreaCanvas.transform, "Attackers");
        p.percentageText = Label("PercentageText", playAreaCanvas.transform);
        Btn("SwitchTeamButton", playAreaCanvas.transform, () => playAreaManager.SwitchTeam());
        Btn("StartSimulationButton", playAreaCanvas.transform, () => playAreaManager.StartSimulation());
        Btn("StopSimulationButton", playAreaCanvas.transform, () => playAreaManager.StopSimulation());
        Btn("KillAllButton", playAreaCanvas.transform, () => playAreaManager.KillAll());
        Btn("ExitButton", playAreaCanvas.transform, () => playAreaManager.ExitPlayArea());
        p.battleCanvas = playAreaCanvas;
        // The clans' canvas (which opens the play area) is made by the online area, after this one: linked on wake.
        area.AddComponent<PlayAreaLinks>();
    }

    /// <summary>Sets PlayAreaManager.dragonsUnionCanvas to the clans' canvas once the whole scene is built.</summary>
    sealed class PlayAreaLinks : MonoBehaviour
    {
        void Awake()
        {
            var clans = canvas.Find("DragonsUnionCanvas");
            if (playAreaManager.dragonsUnionCanvas == null)
                playAreaManager.dragonsUnionCanvas = clans != null ? clans.gameObject : Ui("DragonsUnionCanvas", canvas, false);
        }
    }

    // ---- the HUD's battle menu ----

    static void BuildBattleMenu()
    {
        battleMenuCanvas = Ui("BattleMenuCanvas", canvas, false);
        var menu = battleMenuCanvas.transform;
        var battleButton = tutorialManager.battleButton;
        battleButton.GetComponent<Button>().onClick.AddListener(() => newsManager.CanOpenBattleCanvas());   // online only
        if (battleButton.GetComponent<Animator>() == null) battleButton.AddComponent<Animator>();   // the tutorial's end enables it
        Btn("CampaignButton", menu, () => { battleMenuCanvas.SetActive(false); campaignCanvas.SetActive(true); campaignManager.OpenCanvas(); });
        Btn("CompetitiveButton", menu, () => multiplayerManager.CreateCompetitiveRoom());
        Btn("InvitationButton", menu, () => multiplayerManager.CreateInvitationRoom());
        multiplayerManager.inboxButton = Btn("InboxButton", menu, () => multiplayerManager.OpenInbox(), false).gameObject;
        Btn("RewardsButton", menu, () => { battleMenuCanvas.SetActive(false); rewardsCanvas.SetActive(true); rewardsManager.OpenRewards(); });
        Btn("BattleShopButton", menu, () => { battleMenuCanvas.SetActive(false); battleShopCanvas.SetActive(true); });
        var ranksCanvas = ranksManager.content.parent.gameObject;
        Btn("RanksButton", menu, () => { battleMenuCanvas.SetActive(false); ranksCanvas.SetActive(true); });
        if (ranksCanvas.transform.Find("CloseButton") == null) CloseButton(ranksCanvas);
        Btn("PlayAreaButton", menu, () =>
        {
            battleMenuCanvas.SetActive(false);
            playAreaManager.LoadPlayArea();
            // The healer's and the spells' buttons get names of their own, so a click can pick them out of the list (the
            // others keep the prefab's): "HealerDragonButton", "BlackHoleSpellButton" ...
            foreach (Transform button in playAreaManager.dragonsList.transform)
            {
                var sprite = button.Find("Image").GetComponent<Image>().sprite;
                if (sprite != null && (sprite.name == "HealerDragonIcon" || sprite.name.EndsWith("SpellIcon")))
                    button.name = sprite.name.Replace("Icon", "Button");
            }
        });
        CloseButton(battleMenuCanvas);
    }

    // ---- the battle parts of the other areas' prefabs ----

    /// <summary>The shop's buildings can be attacked in a match (decorations cannot be destroyed).</summary>
    static void WireBattleBuildings()
    {
        foreach (var pair in buildingPrefabs)
        {
            if (pair.Value.GetComponent<MultiplayerBuilding>() != null) continue;
            bool decoration = System.Array.IndexOf(new[] { "Path", "Pine", "Fountain", "Rose", "DragonStatue", "FlowersBush", "VendingMachine", "BattleStatue" }, pair.Key) >= 0;
            Destructible(pair.Value, 300).canBeDestroyed = !decoration;
        }
    }

    /// <summary>
    /// The dragons' fighting parts: a shooter's bullet effect (a particle system, which the bullet carries), and a reach
    /// that a biting dragon has beyond the half width of a building's box (8 units wide), or it could never bite one.
    /// </summary>
    static void WireBattleDragons()
    {
        foreach (var dragon in dragonsPlacement.allDragonsType)
        {
            var identifier = dragon.prefab == null ? null : dragon.prefab.GetComponent<DragonIdentifier>();
            if (identifier == null) continue;
            if (identifier.attackType != AttackType.Near && identifier.bulletParticles == null)
                identifier.bulletParticles = BattleFx(dragon.identificationName + "Bullet");
            if (identifier.attackType == AttackType.Near && identifier.attackDistance < 6)
                identifier.attackDistance = 6;
        }

        var menu = buildingMenu;
        if (menu.dragonSpawnParticlesPrefab == null) menu.dragonSpawnParticlesPrefab = BattleFx("DragonSpawnParticles");

        // The battle standard: dropped from above, it boosts the dragons near where it lands.
        var banner = BattleMesh(Engine.Prefab("BattleStandard"), new Vector3(1, 4, 1));
        banner.tag = "Prop";
        banner.AddComponent<Rigidbody>();
        var standard = banner.AddComponent<BattleStandardController>();
        standard.collideParticlesPrefab = BattleFx("BannerCollideParticles");
        standard.collideParticlesPrefab.tag = "Prop";
        standard.battleStandardParticlesPrefab = BattleFx("BattleStandardParticles");
        standard.battleStandardParticlesPrefab.tag = "Prop";
        standard.rageEffectPrefab = BattleFx("RageEffect");
        menu.battleStandardPrefab = banner;

        // The clan's donated dragon comes in a supply box (if the supply drops' area gave none).
        if (menu.supplyBoxPrefab == null)
        {
            var box = BattleMesh(Engine.Prefab("BattleSupplyBox"), new Vector3(2, 2, 2));
            box.AddComponent<Rigidbody>();
            var controller = box.AddComponent<SupplyBoxController>();
            controller.fracturedSupplyBoxPrefab = BattleFracture("FracturedSupplyBox");
            controller.deployTime = 1;
            Obj("Parachute", box.transform).AddComponent<Animator>();
            menu.supplyBoxPrefab = box;
        }
    }

    /// <summary>The spells' effects, on the production area's spell prefabs (Scene.spellPrefabs).</summary>
    static void WireBattleSpells()
    {
        var glass = BattleFracture("BrokenGlass");
        foreach (var pair in spellPrefabs)
        {
            var spell = pair.Value.GetComponent<SpellController>();
            if (spell == null) continue;
            spell.brokeGlassPrefab = glass;
            var effect = BattleFx(pair.Key + "Effect");
            var ps = effect.GetComponent<ParticleSystem>();
            var collision = ps.collision;
            collision.enabled = true;
            var shape = ps.shape;
            shape.radius = 8;
            var main = ps.main;
            main.duration = 8;
            spell.particles = effect;
            switch (pair.Key)
            {
                case SpellType.Fire:
                    var fireball = Engine.Prefab("Fireball");
                    fireball.AddComponent<Rigidbody>();
                    fireball.AddComponent<BoxCollider>().isTrigger = true;
                    fireball.AddComponent<FireballCollider>();
                    Obj("Flames", fireball.transform).AddComponent<ParticleSystem>();
                    spell.fireballPrefab = fireball;
                    spell.spawnHeight = 30;
                    spell.damage = 80;
                    break;
                case SpellType.Shield:
                    spell.shieldParticles = BattleFx("ShieldParticles");
                    spell.shieldHealth = 100;
                    break;
                case SpellType.Wall:
                    var wall = BattleMesh(Engine.Prefab("Wall"), new Vector3(12, 4, 1));
                    wall.AddComponent<Rigidbody>();
                    spell.wallPrefab = wall;
                    spell.fracturedWallPrefab = BattleFracture("FracturedWall");
                    spell.height = 20;
                    spell.wallDuration = 10;
                    break;
                case SpellType.BlackHole:
                    spell.duration = 5;
                    spell.attractionSpeed = 300;
                    spell.damagePerSecond = 20;
                    break;
                case SpellType.Hypernova:
                    spell.radius = 12;
                    spell.maxDamage = 120;
                    spell.maxPush = 500;
                    break;
                case SpellType.Rainbow:
                    spell.particlesPrefab = BattleFx("HealingParticles");
                    spell.circleDuration = 6;
                    spell.healthPerSecond = 15;
                    break;
                case SpellType.Shrink:
                    spell.lifetime = 6;
                    spell.shrinkedScale = 0.6f;
                    spell.damageReduction = 50;
                    spell.healthReduction = 50;
                    break;
                case SpellType.Skeletal:
                    var skeleton = BattleMesh(Engine.Prefab("Skeleton"), Vector3.one);
                    skeleton.AddComponent<Rigidbody>();
                    skeleton.AddComponent<AudioSource>();
                    var bones = skeleton.AddComponent<DragonIdentifier>();
                    bones.maxHealth = 40;
                    bones.damage = 6;
                    bones.speed = 5;
                    bones.attackDistance = 6;
                    bones.attackDelay = 1;
                    bones.attackType = AttackType.Near;
                    skeleton.AddComponent<MultiplayerDragon>().canStartFindTarget = false;
                    skeleton.AddComponent<SkeletonController>();
                    spell.skeletonPrefab = skeleton;
                    spell.skeletonsNumber = 3;
                    spell.distanceBetweenSkeletons = 3;
                    break;
            }
        }
    }
}
