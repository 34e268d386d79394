// The town (jobs 3, 4, 5, 6, 14): the shop's building prefabs, the slots, the hall, obstacles, the island with its
// bridge rock, the clans' castle ruin, levels and unlocks, and the town canvases of BuildingMenu, BuildingPlacement
// and BuildingMovement.
//
// Building identificationNames (= prefab name = tag), in Scene.buildingPrefabs and BuildingPlacement.allBuildsType,
// made FIRST in BuildTown (other areas configure their identifiers on these prefabs):
//   habitats:    FireHabitat, WaterHabitat           (HabitatIdentifier; habitatName "Fire Habitat", "Water Habitat")
//   buildings:   Farm (FarmIdentifier), BreedingCave (BreedingCaveIdentifier), Park (ParkIdentifier),
//                GemsExtractor (GemsextractorIdentifier), SpellFactory (SpellFactoryIdentifier),
//                SupplyDropPlatform (SupplyDropPlatformIdentifier), TrainingCamp (TrainingCampIdentifier; children
//                0 "Particles" with a ParticleSystem and "DragonsBook"), ResearchFacility (ResearchFacilityIdentfier)
//   decorations: Path, Pine, Fountain, Rose, DragonStatue, FlowersBush, VendingMachine, BattleStatue
// Scene objects: slots "Slot1".."Slot24" (tag Slot), "CastleSlot" (holds "DragonsUnionCastle_Ruin"), "HallBase" with
// "Hall" (tag Hall), "Fire", "Fireworks" (tag Firework); obstacles "Obstacle_1".."Obstacle_4" (tag Obstacle) on
// Slot21..Slot24; "BridgeRock"; "Terrain_2/Tiles/IslandSlot1..3" (tag Slot, child 0 "Locked" tagged EmptySlot);
// canvases under "Canvas": ObstacleCanvas, HallCanvas, RemainingTimeCanvas, BuyIslandCanvas, RebuildCastleCanvas,
// PathCanvas, SellCanvas, BuildCanvas, MoveCanvas, ShopCanvas (opened by the HUD ShopButton) with its tabs, and the
// lists BuildingsCanvas, HabitatsCanvas, DecorationsCanvas (a "Buy<id>" button and a BuildingsCounting label each).
// Scene.SellButton(parent) adds a building menu's sell button (OnSell, then the SellCanvas whose ConfirmButton sells).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Static so that the other area files can reach these canvases. BuildTownCanvases assigns all
    /// of them except the three building lists, which BuildShopCanvases assigns.
    /// </summary>
    public static GameObject obstacleCanvas, hallCanvas, remainingTimeCanvas, buyIslandCanvas, rebuildCastleCanvas,
        pathCanvas, sellCanvas, buildCanvas, moveCanvas, buildingsCanvas, habitatsCanvas, decorationsCanvas;
    /// <summary>
    /// Index i holds "Slot" + (i + 1). Indices 20 to 23 carry the obstacles, and the first five go
    /// to the tutorial.
    /// </summary>
    public static Transform[] townSlots;

    /// <summary>
    /// Used twice: to create the decoration prefabs, and in BuildShopCanvases to send a buy button
    /// to the decorations list. An id added here lands in both places.
    /// </summary>
    static readonly string[] decorationIds = { "Path", "Pine", "Fountain", "Rose", "DragonStatue", "FlowersBush", "VendingMachine", "BattleStatue" };

    static partial void BuildTown()
    {
        // The prefabs come first because BuildShopCanvases makes one buy button per allBuildsType
        // entry, and later areas configure their identifiers on buildingPrefabs.
        BuildBuildingPrefabs();
        BuildLevels();
        BuildSlots();
        BuildHall();
        BuildIsland();
        BuildCastleRuin();
        BuildTownCanvases();
        // Runs after BuildTownCanvases. Its tab lambdas read resourcesCanvas only when clicked,
        // and the shop area assigns that field later in Build.
        BuildShopCanvases();
    }

    // ---- the shop's buildings ----

    static void BuildBuildingPrefabs()
    {
        // One coin prefab and one gem prefab are shared by every habitat, the farm and the gems
        // extractor.
        var coinPrefab = AnimatedPickup("TownCoin");
        var gemPrefab = AnimatedPickup("TownGem");
        // One scaffolding mesh and material are passed to every shop building, so all buildings
        // share the same instances.
        var scaffoldingMesh = new Mesh { name = "Scaffolding" };
        var scaffoldingMaterial = new Material((Shader)null) { name = "Scaffolding" };
        var p = buildingPlacement;
        // A fresh list, because each BuildingPrefab call appends to it. Creation order is
        // therefore the order of the buy buttons in the shop lists.
        p.allBuildsType = new List<Building>();

        foreach (var id in new[] { "FireHabitat", "WaterHabitat" })
        {
            // The arguments are cost, first build minutes, later build minutes, sell value, limit
            // and costInGems. A fire habitat costs 100 coins, takes 1 minute the first time and 2
            // after, sells for 50, and at most 2 can be built.
            var h = BuildingPrefab(id, 100, 1, 2, 50, 2, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<HabitatIdentifier>();
            // "FireHabitat" becomes "Fire Habitat", the same spelling as the habitat unlock names
            // in BuildLevels.
            h.habitatName = id.Replace("Habitat", " Habitat");
            h.maxSpace = 3;
            h.maxMoney = 200;
            // Three spawn positions, one for each of the three places in maxSpace.
            h.spawnPos = new[] { new Vector3(-2, 1, 0), new Vector3(0, 1, 2), new Vector3(2, 1, 0) };
            h.coinPrefab = coinPrefab;
        }

        var farm = BuildingPrefab("Farm", 50, 1, 2, 20, 2, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<FarmIdentifier>();
        // A cap of 360 is 30 minutes of income at 12 per minute.
        farm.maxMoney = 360;
        farm.moneyPerMinute = 12;
        farm.coinPrefab = coinPrefab;
        farm.upgradedFarmMesh = new Mesh { name = "UpgradedFarm" };
        farm.upgradedFarmMaterial = new Material((Shader)null) { name = "UpgradedFarm" };
        farm.waterParticles = ParticlesPrefab("WaterParticles");

        // The breeding cave costs 500 coins and can be built once. Its two spawn positions are set
        // on the next line.
        var cave = BuildingPrefab("BreedingCave", 500, 1, 2, 200, 1, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<BreedingCaveIdentifier>();
        cave.spawnPos = new[] { new Vector3(-2, 1, 0), new Vector3(2, 1, 0) };
        cave.hearthPrefab = ParticlesPrefab("Hearth");

        var park = BuildingPrefab("Park", 400, 1, 2, 150, 1, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<ParkIdentifier>();
        park.maxSpace = 3;
        park.spawnPos = new[] { new Vector3(-2, 1, 0), new Vector3(0, 1, 2), new Vector3(2, 1, 0) };

        // The gems extractor is the most expensive coin building: 5000 to build and 2000 back on
        // selling.
        var gems = BuildingPrefab("GemsExtractor", 5000, 2, 3, 2000, 1, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<GemsextractorIdentifier>();
        gems.maxMoney = 9;
        // At 0.1 per minute, the cap of 9 equals 90 minutes of output.
        gems.moneyPerMinute = 0.1f;
        gems.gemPrefab = gemPrefab;
        gems.upgradedGemsExtractorMesh = new Mesh { name = "UpgradedGemsExtractor" };
        gems.upgradedGemsExtractorMaterial = new Material((Shader)null) { name = "UpgradedGemsExtractor" };
        gems.gemsParticles = ParticlesPrefab("GemsParticles");

        var spells = BuildingPrefab("SpellFactory", 3000, 2, 3, 1000, 1, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<SpellFactoryIdentifier>();
        spells.spawns = new[] { new Vector3(0, 3, 0) };

        BuildingPrefab("SupplyDropPlatform", 2000, 2, 3, 800, 1, false, scaffoldingMesh, scaffoldingMaterial).AddComponent<SupplyDropPlatformIdentifier>();

        var camp = BuildingPrefab("TrainingCamp", 2500, 2, 3, 900, 1, false, scaffoldingMesh, scaffoldingMaterial);
        // Added before DragonsBook, so "Particles" is child 0 and DragonsBook is child 1.
        // DragonsBook starts inactive.
        Idle(Obj("Particles", camp.transform).AddComponent<ParticleSystem>());
        Obj("DragonsBook", camp.transform, false);
        camp.AddComponent<TrainingCampIdentifier>();

        // The only building with costInGems set, so its cost reads as 30 gems.
        BuildingPrefab("ResearchFacility", 30, 2, 3, 10, 1, true, scaffoldingMesh, scaffoldingMaterial).AddComponent<ResearchFacilityIdentfier>();

        foreach (var id in decorationIds)
        {
            // Only VendingMachine and BattleStatue are limited to one each, and both are free.
            // Every other decoration allows 10.
            int limit = id == "VendingMachine" || id == "BattleStatue" ? 1 : 10;
            // Path costs 10 and the other decorations cost 100. The sell value is cost / 2 in
            // integer division, so 100 gives 50, 10 gives 5 and 0 gives 0.
            int cost = id == "VendingMachine" || id == "BattleStatue" ? 0 : (id == "Path" ? 10 : 100);
            // Decorations get 0 minutes for both build times.
            BuildingPrefab(id, cost, 0, 0, cost / 2, limit, false, scaffoldingMesh, scaffoldingMaterial);
        }
    }

    /// <summary>A shop building: prefab named and tagged id, with IsABuilding, a BoxCollider and a renderer; listed in allBuildsType.</summary>
    static GameObject BuildingPrefab(string id, int cost, int firstMinutes, int minutes, int sellValue, int limit, bool costInGems,
        Mesh scaffoldingMesh, Material scaffoldingMaterial)
    {
        var prefab = Engine.Prefab(id);
        // The tag, the prefab name and identificationName all equal id.
        prefab.tag = id;
        var building = prefab.AddComponent<IsABuilding>();
        building.firstBuildingTimeInMinutes = firstMinutes;
        building.buildingTimeInMinutes = minutes;
        building.sellValue = sellValue;
        building.scaffoldingMesh = scaffoldingMesh;
        building.scaffoldingMaterial = scaffoldingMaterial;
        // The 8 × 8 footprint fits inside the slot collider of 10 × 10 that Slot gives.
        prefab.AddComponent<BoxCollider>().size = new Vector3(8, 2, 8);
        prefab.AddComponent<MeshFilter>().mesh = new Mesh { name = id };
        prefab.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = id };
        // A repeated id would be listed twice here, while buildingPrefabs below would keep only
        // the later prefab.
        buildingPlacement.allBuildsType.Add(new Building { prefab = prefab, identificationName = id, buildLimit = limit, cost = cost, costInGems = costInGems });
        // The indexer overwrites silently, unlike Dictionary.Add, which would throw on a repeated
        // id.
        buildingPrefabs[id] = prefab;
        return prefab;
    }

    /// <summary>A coin or gem that a full building shows: its "canExit" trigger plays the clip that ends in CoinDestroyer.Destroy.</summary>
    static GameObject AnimatedPickup(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<Animator>().AddEvent("canExit", "Destroy", 0.5f);
        prefab.AddComponent<CoinDestroyer>();
        return prefab;
    }

    /// <summary>A particle system that waits for Play.</summary>
    static void Idle(ParticleSystem ps)
    {
        // MainModule is a struct that writes through to its particle system, so setting
        // playOnAwake on this local copy changes the system itself.
        var main = ps.main;
        main.playOnAwake = false;
    }

    static GameObject ParticlesPrefab(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<ParticleSystem>();
        return prefab;
    }

    // ---- levels: what each hall level unlocks (Unlock names without spaces are identificationNames) ----

    static void BuildLevels()
    {
        // levels[0] is the first level that levelsManager already holds, and it is extended rather
        // than replaced. The shop area later appends the chicken unlocks to it as well.
        var levels = levelsManager.allLevels;
        levels[0].whatToUnlock.AddRange(Unlocks("Fire Habitat", "Water Habitat", "Farm", "Breeding Cave", "Park", "Path",
            "Vending Machine", "Battle Statue"));
        // The new levels are numbered from 2, and each hall upgrade costs more than the last:
        // 1000, 5000, then 20000.
        levels.Add(new Level { level = 2, cost = 1000, whatToUnlock = Unlocks("Fire Habitat", "Farm", "Gems Extractor", "Spell Factory",
            "Supply Drop Platform", "Training Camp", "Research Facility") });
        levels.Add(new Level { level = 3, cost = 5000, whatToUnlock = Unlocks("Water Habitat", "Park") });
        levels.Add(new Level { level = 4, cost = 20000, whatToUnlock = Unlocks("Fire Habitat", "Water Habitat") });
    }

    static List<Unlock> Unlocks(params string[] names)
    {
        var list = new List<Unlock>();
        // Every unlock gets its own 1 × 1 sprite with no texture.
        foreach (var name in names) list.Add(new Unlock { name = name, icon = Sprite.Create((Texture2D)null, new Rect(0, 0, 1, 1), Vector2.zero) });
        return list;
    }

    // ---- slots, obstacles, hall ----

    static GameObject Slot(string name, Vector3 position, Transform parent = null)
    {
        var slot = Obj(name, parent);
        slot.tag = "Slot";
        // A root slot is placed in world space. A parented slot, such as an island tile, is placed
        // relative to its parent.
        if (parent == null) slot.transform.position = position; else slot.transform.localPosition = position;
        slot.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        slot.AddComponent<MeshFilter>();
        // Every slot, town or island, carries a "Grass_1" material.
        slot.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "Grass_1" };
        return slot;
    }

    static void BuildSlots()
    {
        // A 24 × 15 grid of six rows of four columns. Column i % 4 gives x = -30, -15, 0 or 15,
        // and row i / 4 gives z from 15 to 90. For example, i = 21 (Slot22) sits at (-15, 0, 90).
        townSlots = new Transform[24];
        for (int i = 0; i < 24; i++)
            townSlots[i] = Slot("Slot" + (i + 1), new Vector3(-30 + 15 * (i % 4), 0, 15 + 15 * (i / 4))).transform;
        // Slot1 to Slot5, in that order.
        tutorialManager.buildingsSlots = new[] { townSlots[0], townSlots[1], townSlots[2], townSlots[3], townSlots[4] };

        // Obstacles stand on the last four slots (Christmas re-skins their named children).
        string[][] parts = { new[] { "BigTree" }, new[] { "Rock" }, new[] { "Tree0", "Tree1", "Tree2" }, new[] { "Trunk" } };
        // Costs, and the named parts above, are indexed by obstacle. Obstacle_1 costs 500 and has
        // "BigTree", while Obstacle_3 costs 1000 and has three tree parts.
        int[] costs = { 500, 750, 1000, 1500 };
        for (int i = 0; i < 4; i++)
        {
            // Obstacle i sits on townSlots[20 + i], which is Slot21 to Slot24.
            var obstacle = Obj("Obstacle_" + (i + 1), townSlots[20 + i]);
            obstacle.tag = "Obstacle";
            // Relative to its slot: 2 units above the slot's centre.
            obstacle.transform.localPosition = new Vector3(0, 2, 0);
            obstacle.AddComponent<BoxCollider>().size = new Vector3(8, 2, 8);
            obstacle.AddComponent<ObstacleCost>().cost = costs[i];
            foreach (var part in parts[i])
            {
                var mesh = Obj(part, obstacle.transform);
                mesh.AddComponent<MeshFilter>();
                mesh.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = part };
            }
        }
    }

    static void BuildHall()
    {
        var hallBase = Obj("HallBase");
        // The hall stands behind the slot grid, whose z starts at 15.
        hallBase.transform.position = new Vector3(0, 0, -25);
        var hall = Obj("Hall", hallBase.transform);
        hall.tag = "Hall";
        hall.transform.localPosition = new Vector3(0, 5, 0);
        hall.AddComponent<BoxCollider>().size = new Vector3(12, 4, 12);
        hall.AddComponent<MeshFilter>().mesh = new Mesh { name = "Hall" };
        hall.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "Hall" };
        // The hall gets a plain IsABuilding, with none of the build times, sell value or
        // scaffolding that BuildingPrefab sets.
        hall.AddComponent<IsABuilding>();
        var fireHall = hall.AddComponent<FireHallController>();
        fireHall.mesh = new Mesh { name = "FireHall" };
        fireHall.material = new Material((Shader)null) { name = "FireHall" };
        // Fire and Fireworks are children of HallBase, so they are siblings of Hall rather than
        // its children.
        Idle(Obj("Fire", hallBase.transform).AddComponent<ParticleSystem>());
        var fireworks = Obj("Fireworks", hallBase.transform);
        fireworks.tag = "Firework";
        Idle(fireworks.AddComponent<ParticleSystem>());
    }

    // ---- island, bridge rock, castle ruin ----

    static void BuildIsland()
    {
        var rock = Obj("BridgeRock");
        rock.transform.position = new Vector3(40, 0, 30);
        rock.AddComponent<FracturedObject>();
        // Sixteen empty "Chunk" children under the FracturedObject.
        for (int i = 0; i < 16; i++) Obj("Chunk" + i, rock.transform);

        var terrain = Obj("Terrain_2");
        // Tiles sits at the terrain's origin, so the island slots land at world z 15, 30 and 45,
        // all at x = 60.
        terrain.transform.position = new Vector3(60, 0, 15);
        var tiles = Obj("Tiles", terrain.transform);
        for (int i = 0; i < 3; i++)
        {
            var tile = Slot("IslandSlot" + (i + 1), new Vector3(0, 0, 15 * i), tiles.transform);
            // Slot adds no children, so "Locked" is child 0 of each island tile.
            var locked = Obj("Locked", tile.transform);
            locked.tag = "EmptySlot";
            locked.transform.localPosition = new Vector3(0, 1, 0);
            // Same size as the tile's own collider, raised 1 unit above it.
            locked.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        }
        var islandFireworks = Obj("IslandFireworks", terrain.transform);
        for (int i = 0; i < 2; i++)
        {
            var firework = Obj("IslandFirework" + (i + 1), islandFireworks.transform);
            // Two island fireworks, each tagged IslandFirework and idle until played.
            firework.tag = "IslandFirework";
            Idle(firework.AddComponent<ParticleSystem>());
        }

        // The builder dragon's flight over the bridge: its clip breaks the rock, then ends the animation.
        var builder = Engine.Prefab("BridgeBuilder");
        var animator = builder.AddComponent<Animator>();
        // The events fire by time: DestroyRock at 1 second, then End at 3 seconds.
        animator.AddEvent("", "DestroyRock", 1f);
        animator.AddEvent("", "End", 3f);
        builder.AddComponent<BridgeBuilderController>();
        // The builder is a prefab that the building menu holds; it is not placed in the scene
        // here.
        buildingMenu.animationBuilder = builder;
    }

    static void BuildCastleRuin()
    {
        // Left of the grid, whose leftmost column is at x = -30.
        var slot = Slot("CastleSlot", new Vector3(-45, 0, 30));
        var ruin = Obj("DragonsUnionCastle_Ruin", slot.transform);
        ruin.transform.localPosition = new Vector3(0, 5, 0);
        ruin.AddComponent<BoxCollider>().size = new Vector3(8, 2, 8);
        ruin.AddComponent<MeshFilter>().mesh = new Mesh { name = "CastleRuin" };
        ruin.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "CastleRuin" };
        // The castle fireworks are a separate particle prefab that the identifier holds; they are
        // not a child of the ruin.
        CastleParts(ruin, ParticlesPrefab("CastleFireworks"));
    }

    /// <summary>A clans' castle ruin's parts (the town's and the battle island's): the flag with the mesh that ChangeFlag
    /// sets, the supply box and the castle's identifier.</summary>
    static void CastleParts(GameObject ruin, GameObject fireworks)
    {
        // Flag starts inactive, so FlagMesh is hidden with it even though FlagMesh itself is
        // active.
        var flagMesh = Obj("FlagMesh", Obj("Flag", ruin.transform, false).transform);
        flagMesh.AddComponent<MeshFilter>();
        flagMesh.AddComponent<MeshRenderer>();
        // SupplyBox is created inactive, so it stays hidden until something activates it.
        Obj("SupplyBox", ruin.transform, false);
        var castle = ruin.AddComponent<DragonsUnionCastleIdentifer>();
        castle.rebuiltMesh = new Mesh { name = "Castle" };
        castle.rebuiltMaterial = new Material((Shader)null) { name = "Castle" };
        castle.fireworks = fireworks;
    }

    // ---- canvases ----

    static void Close(GameObject c)
    {
        // A plain hide for canvases made with Ui, which have no CanvasAnimator. Scene.CloseButton,
        // by contrast, uses the animated close where one exists.
        Btn("CloseButton", c.transform, () => c.SetActive(false));
    }

    /// <summary>A building menu's sell button: OnSell (the dragons warning), then the SellCanvas.</summary>
    public static Button SellButton(Transform parent)
    {
        // OnSell runs before the SellCanvas opens, so whatever it sets up is in place by the time
        // the canvas appears.
        return Btn("SellButton", parent, () => { buildingMenu.OnSell(); sellCanvas.SetActive(true); });
    }

    static void BuildTownCanvases()
    {
        var m = buildingMenu;

        // An animated canvas under the main canvas, starting hidden.
        obstacleCanvas = AnimatedCanvas("ObstacleCanvas");
        var remove = Btn("RemoveButton", obstacleCanvas.transform, () =>
        {
            buildingMenu.RemoveObstacle();
            // Closes through the animator instead of SetActive, so the canvas leaves with its
            // closing animation.
            obstacleCanvas.GetComponent<CanvasAnimator>().Close();
        });
        Label("Text", remove.transform, "Remove");
        CloseButton(obstacleCanvas);
        m.obstacleCanvas = obstacleCanvas;

        hallCanvas = Ui("HallCanvas", canvas, false);
        Label("Title", hallCanvas.transform, "Upgrade the hall");
        // An "Unlocks" object whose child "Content" is an empty container.
        Ui("Content", Ui("Unlocks", hallCanvas.transform).transform);
        Label("CostText", hallCanvas.transform, "Cost: ");
        // Upgrading also hides the hall canvas. Its plain close is added next.
        Btn("UpgradeButton", hallCanvas.transform, () => { buildingMenu.UpgradeHall(); hallCanvas.SetActive(false); });
        Close(hallCanvas);
        m.hallCanvas = hallCanvas;
        // A prefab, not a scene object: a RectTransform with an "Image" child.
        var hallText = Engine.Prefab("HallText");
        hallText.AddComponent<RectTransform>();
        Ui("Image", hallText.transform).AddComponent<Image>();
        m.hallTextPrefab = hallText;

        remainingTimeCanvas = Ui("RemainingTimeCanvas", canvas, false);
        Label("RemainingTime", remainingTimeCanvas.transform);
        // The speed-up hides the canvas after SpeedUpBuilding returns.
        var speedUp = Btn("SpeedUpButton", remainingTimeCanvas.transform, () => { buildingMenu.SpeedUpBuilding(); remainingTimeCanvas.SetActive(false); });
        Label("Text", speedUp.transform);
        Close(remainingTimeCanvas);
        m.remainingTimeCanvas = remainingTimeCanvas;

        buyIslandCanvas = Ui("BuyIslandCanvas", canvas, false);
        // A fixed text set here; nothing in this file changes it.
        Label("Cost", buyIslandCanvas.transform, "75000");
        Btn("BuyButton", buyIslandCanvas.transform, () => { buildingMenu.BuyIsland(); buyIslandCanvas.SetActive(false); });
        Close(buyIslandCanvas);
        m.buyIslandCanvas = buyIslandCanvas;

        rebuildCastleCanvas = Ui("RebuildCastleCanvas", canvas, false);
        // Also a fixed text.
        Label("Cost", rebuildCastleCanvas.transform, "10000");
        Btn("RebuildButton", rebuildCastleCanvas.transform, () => { buildingMenu.RebuildDragonsUnionCastle(); rebuildCastleCanvas.SetActive(false); });
        Close(rebuildCastleCanvas);
        m.rebuildDragonsUnionCastleCanvas = rebuildCastleCanvas;

        pathCanvas = Ui("PathCanvas", canvas, false);
        // An empty, inactive "DragonStatue" object inside the path menu.
        Ui("DragonStatue", pathCanvas.transform, false);
        SellButton(pathCanvas.transform);
        Close(pathCanvas);
        m.pathCanvas = pathCanvas;

        sellCanvas = Ui("SellCanvas", canvas, false);
        // Starts hidden.
        m.warningDragonsText = Label("WarningDragonsText", sellCanvas.transform, "The dragons in it are sold too", false).gameObject;
        // Confirm sells, then hides the sell canvas and every building menu that could have opened
        // it.
        Btn("ConfirmButton", sellCanvas.transform, () =>
        {
            buildingMenu.Sell();
            sellCanvas.SetActive(false);
            // The array is built at click time, so it picks up menus that other areas assign to
            // buildingMenu after this line runs. Menus that are null are skipped.
            foreach (var menu in new[] { pathCanvas, buildingMenu.habitatCanvas, buildingMenu.farmCanvas, buildingMenu.gemsExtractorCanvas,
                buildingMenu.breedingCaveCanvas, buildingMenu.parkCanvas, buildingMenu.spellFactoryCanvas, buildingMenu.supplyDropCanvas,
                buildingMenu.trainingCampCanvas, buildingMenu.researchFacilityCanvas })
                if (menu != null) menu.SetActive(false);
        });
        Close(sellCanvas);

        var p = buildingPlacement;
        p.floatingText = floatingText;
        p.levelsManager = levelsManager;
        p.soundsManager = soundsManager;
        p.shopButton = hudCanvas;   // PlaceBuilding shows it and, in the tutorial, hides its child "ShopButton"
        p.specialOfferCanvas = saveManager.specialOfferCanvas;
        buildCanvas = Ui("BuildCanvas", canvas, false);
        // Confirm only calls PlaceBuilding, while Cancel also hides the canvas itself.
        Btn("ConfirmButton", buildCanvas.transform, () => buildingPlacement.PlaceBuilding());
        Btn("CancelButton", buildCanvas.transform, () => { buildingPlacement.DeleteBuilding(); buildCanvas.SetActive(false); });
        p.buildCanvas = buildCanvas;

        var mv = buildingMovement;
        mv.floatingText = floatingText;
        mv.touchCamera = touchCamera;
        mv.soundsManager = soundsManager;
        // Given the tutorial's shop button object, not the ShopCanvas built below.
        mv.shopCanvas = tutorialManager.shopButton;
        moveCanvas = Ui("MoveCanvas", canvas, false);
        Btn("PlaceButton", moveCanvas.transform, () => { buildingMovement.PlaceBuilding(); moveCanvas.SetActive(false); });
        Btn("ReturnButton", moveCanvas.transform, () => { buildingMovement.ReturnBack(); moveCanvas.SetActive(false); });
        mv.moveCanvas = moveCanvas;
        // The move button sits on the HUD. It turns off camera movement before the move canvas
        // opens.
        Btn("MoveButton", hudCanvas.transform, () => { buildingMovement.StartMoving(); touchCamera.canMove = false; moveCanvas.SetActive(true); });
    }

    /// <summary>
    /// The list is a Func, so it is read on click rather than when the tab is built. That lets a
    /// tab open a canvas that is assigned after this call, such as resourcesCanvas.
    /// </summary>
    static void Tab(GameObject shop, string name, System.Func<GameObject> list)
    {
        // The tab hands over to its list: the shop closes, as the list does when a building's preview starts.
        Btn(name, shop.transform, () => { shop.SetActive(false); var shown = list(); if (shown != null) shown.SetActive(true); });
    }

    /// <summary>The shop's building lists: a buy button and a BuildingsCounting label per building.</summary>
    static void BuildShopCanvases()
    {
        // All three lists start hidden under the main canvas and carry a CanvasAnimator.
        buildingsCanvas = AnimatedCanvas("BuildingsCanvas");
        habitatsCanvas = AnimatedCanvas("HabitatsCanvas");
        decorationsCanvas = AnimatedCanvas("DecorationsCanvas");
        foreach (var b in buildingPlacement.allBuildsType)
        {
            string id = b.identificationName;
            // An id containing "Habitat" goes to the habitats list, an id in decorationIds to the
            // decorations list, and any other id to the buildings list. For example, Fountain goes
            // to decorations and ResearchFacility to buildings.
            var list = id.Contains("Habitat") ? habitatsCanvas : System.Array.IndexOf(decorationIds, id) >= 0 ? decorationsCanvas : buildingsCanvas;
            // Each foreach iteration has its own id, so each button instantiates its own building.
            var button = Btn("Buy" + id, list.transform, () => buildingPlacement.InstantiateBuilding(id));
            // For example, "100 coins" for FireHabitat and "30 gems" for ResearchFacility.
            Label("Cost", button.transform, b.cost + (b.costInGems ? " gems" : " coins"));
            var counting = Label("Quantity", button.transform).gameObject.AddComponent<BuildingsCounting>();
            counting.building = id;
            // The count gets the same limit as the Building entry, for example 2 for a habitat and
            // 1 for the vending machine.
            counting.limit = b.buildLimit;
        }
        foreach (var list in new[] { buildingsCanvas, habitatsCanvas, decorationsCanvas })
        {
            var shown = list;
            // These canvases carry a CanvasAnimator, so their close button uses the animated
            // close.
            CloseButton(shown);
        }
        // The shop: the HUD's ShopButton opens its tabs (the dragons and resources tabs open the other areas' canvases).
        var shop = Ui("ShopCanvas", canvas, false);
        // The shop area looks these tabs up by name, so renaming one breaks that lookup.
        Tab(shop, "BuildingsTab", () => buildingsCanvas);
        Tab(shop, "HabitatsTab", () => habitatsCanvas);
        Tab(shop, "DecorationsTab", () => decorationsCanvas);
        Tab(shop, "DragonsTab", () => tutorialManager.dragons);
        Tab(shop, "ResourcesTab", () => resourcesCanvas);
        Close(shop);
        // This listener adds to the shop button's click, so anything else listening to that button
        // still runs.
        tutorialManager.shopButton.GetComponent<Button>().onClick.AddListener(() => shop.SetActive(true));

        // BuildingPlacement gets the three lists that the buy buttons live in.
        buildingPlacement.buildingsCanvas = buildingsCanvas;
        buildingPlacement.habitatsCanvas = habitatsCanvas;
        buildingPlacement.decorationsCanvas = decorationsCanvas;
    }
}
