// The dragon area of the scene: the dragon types and their prefabs, the dragon canvases of BuildingMenu, the dragon
// fields of the town's habitat, farm, gems extractor, breeding cave and park prefabs, and the managers of dragons
// (AllDragons, DragopediaManager, DragonSelling, GoldenTreeManager, ExchangeManager, the banana slot).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>The dragon prefabs by identificationName.</summary>
    public static readonly Dictionary<string, GameObject> dragonPrefabs = new Dictionary<string, GameObject>();
    public static DragonSelling dragonSelling;
    public static GoldenTreeManager goldenTreeManager;
    public static ExchangeManager exchangeManager;
    public static GameObject allDragonsCanvas, dragopediaCanvas, dragonSellingCanvas;

    static RuntimeAnimatorController dragonController, smallDragonController;
    static GameObject hearthPrefab;
    static readonly List<EggType> eggTypes = new List<EggType>();

    /// <summary>
    /// Builds the dragon area in dependency order. BuildDragonTypes runs first because the later
    /// steps read what it fills: the shop loop in BuildDragonCanvases reads allDragonsType,
    /// WireDragonBuildings hands eggTypes to the breeding caves, and BuildGoldenTree looks up the
    /// "BreedingCave" entry of buildingPrefabs. Moving a step ahead of BuildDragonTypes leaves it
    /// reading empty collections.
    /// </summary>
    static partial void BuildDragons()
    {
        // Every dragon prefab made in AddDragon gets dragonController. smallDragonController is
        // not attached to any prefab in this file; both are added to Resources under their names.
        dragonController = new RuntimeAnimatorController { name = "Dragon" };
        smallDragonController = new RuntimeAnimatorController { name = "SmallDragon" };
        Resources.Add("Dragon", dragonController);
        Resources.Add("SmallDragon", smallDragonController);

        BuildDragonTypes();
        BuildDragonCanvases();
        BuildDragonManagers();
        WireDragonBuildings();
        BuildGoldenTree();
        BuildBananaSlot();
    }

    // ---- the dragon types ----

    static void BuildDragonTypes()
    {
        // dp is only a short alias. The placer's fields are filled at the end of this method,
        // after all types and unlocks exist.
        var dp = dragonsPlacement;
        //       identificationName, name, habitat, moving habitats, cost, coins/min, growing min, fight, level, breeding time, elements
        AddDragon("FireDragon", "Fire Dragon", "FireHabitat", new[] { "FireHabitat" }, 100, 6, 1, "Near", 1, 2, "Fire", "Fire");
        // Stats come from cost in AddDragon. Water Dragon, cost 150, gets health 100 + 150/20 =
        // 107 and damage 10 + 150/100 = 11, because the division is integer.
        AddDragon("WaterDragon", "Water Dragon", "WaterHabitat", new[] { "WaterHabitat" }, 150, 8, 1, "Range", 1, 2, "Water", "Water");
        AddDragon("SteamDragon", "Steam Dragon", "FireHabitat", new[] { "FireHabitat", "WaterHabitat" }, 600, 20, 2, "Range", 3, 4, "Fire", "Water");
        AddDragon("BananaDragon", "Banana Dragon", "FireHabitat", new[] { "FireHabitat", "WaterHabitat" }, 1000, 15, 1, "Near", 0, 2, "Banana", "Banana");
        AddDragon("GoldenDragon", "Golden Dragon", "FireHabitat", new[] { "FireHabitat", "WaterHabitat" }, 3000, 30, 1, "Near", 0, 0, null, null);
        AddDragon("PhotonicDragon", "Photonic Dragon", "FireHabitat", new[] { "FireHabitat", "WaterHabitat" }, 9300, 13, 0, "Range", 0, 0, "Photonic", "Photonic");
        // A healer: its bullets add their damage to allies' health (MultiplayerDragon, BulletController); no habitat of
        // the town's, so no dragopedia group counts it and no shop sells it.
        AddDragon("HealerDragon", "Healer Dragon", "EarthHabitat", new[] { "EarthHabitat" }, 50, 5, 1, "Healer", 0, 0, null, null);
        AddDragon("SantaDragon", "Santa Dragon", "FireHabitat", new[] { "FireHabitat", "WaterHabitat" }, 3000, 20, 1, "Near", 0, 0, null, null);
        // Sleigh is added right after AddDragon, which gives the prefab components but no
        // children, so the sleigh is the Santa prefab's first child.
        var sleigh = Obj("Sleigh", dragonPrefabs["SantaDragon"].transform, false);   // DragonMover moves child 0 of a Santa
        sleigh.AddComponent<MeshRenderer>();

        // The dragons that the shop sells are unlocked by the levels (DragonsPlacement looks for an Unlock of that name).
        AddUnlock(1, "Fire Dragon");
        // Each unlock's name must match the dragon's display name (the second AddDragon argument),
        // and AddUnlock derives the icon from it.
        AddUnlock(1, "Water Dragon");
        AddUnlock(3, "Steam Dragon");

        // These read statics created in BuildManagers, and the shop button is created in
        // BuildTutorial. That setup must run before BuildDragons, or these fields stay null.
        dp.floatingText = floatingText;
        dp.allDragons = allDragons;
        dp.levelsManager = levelsManager;
        dp.soundsManager = soundsManager;
        dp.touchCamera = touchCamera;
        dp.tutorialManager = tutorialManager;
        dp.shopButton = tutorialManager.shopButton;
        dragopediaManager.dragonsPlacement = dp;
    }

    /// <summary>
    /// Makes one dragon type from a single row of arguments. It creates the prefab with mesh,
    /// stats, mover and animator, stores it in dragonPrefabs, and adds a Dragon entry to the
    /// placer's type list. If element1 is non-null it also adds a breedable EggType. level 0 keeps
    /// the type out of the shop built in BuildDragonCanvases.
    /// </summary>
    static void AddDragon(string id, string name, string habitat, string[] moving, int cost, int perMinute, int growing,
        string fight, int level, int breedingTime, string element1, string element2)
    {
        var prefab = Engine.Prefab(id);
        prefab.AddComponent<MeshFilter>();
        prefab.AddComponent<MeshRenderer>();
        var identifier = prefab.AddComponent<DragonIdentifier>();
        // Health and damage grow with cost, with integer division. Fire (cost 100) gets 105 health
        // and 11 damage. Photonic (cost 9300) gets 100 + 465 = 565 health and 10 + 93 = 103
        // damage.
        identifier.maxHealth = 100 + cost / 20;
        identifier.damage = 10 + cost / 100;
        identifier.speed = 5;
        identifier.jumpHeight = 1;
        // Only "Near" gets the short distance of 3. "Range" and "Healer" both attack from 15.
        identifier.attackDistance = fight == "Near" ? 3 : 15;
        identifier.attackDelay = 1;
        identifier.attackSpeed = 20;
        // Any fight string other than "Near" or "Healer" becomes Range.
        identifier.attackType = fight == "Near" ? AttackType.Near : fight == "Healer" ? AttackType.Healer : AttackType.Range;
        prefab.AddComponent<DragonMover>();
        prefab.AddComponent<Animator>().runtimeAnimatorController = dragonController;
        // A repeated id replaces the stored prefab, but allDragonsType would still get a second
        // entry.
        dragonPrefabs[id] = prefab;

        // eggIcon stays null for types without elements (Golden, Healer, Santa), so these have
        // neither an egg icon nor an EggType.
        dragonsPlacement.allDragonsType.Add(new Dragon
        {
            prefab = prefab, identificationName = id, name = name, habitat = habitat, movingHabitats = moving,
            cost = cost, moneyPerMinute = perMinute, growingTime = growing, fightingType = fight, unlocksAtLevel = level,
            icon = Icon(id + "Icon"), eggIcon = element1 == null ? null : Icon(id + "EggIcon"),
        });
        if (element1 != null)
        {
            // The egg prefab name drops "Dragon" from the id: "SteamDragon" becomes "SteamEgg" and
            // "PhotonicDragon" becomes "PhotonicEgg".
            var egg = Engine.Prefab(id.Replace("Dragon", "") + "Egg");
            egg.AddComponent<MeshRenderer>();
            // The egg records the two elements and is keyed by the display name. Steam gets
            // {"Fire","Water"} and a breeding time of 4, while Fire gets {"Fire","Fire"} and 2.
            eggTypes.Add(new EggType { dragonName = name, types = new[] { element1, element2 }, eggPrefab = egg, breedingTime = breedingTime });
        }
    }

    /// <summary>
    /// Adds a named unlock, with its icon, to the level whose number matches. If no level has that
    /// number, the unlock goes to the last level in the list. allLevels must therefore hold at
    /// least one level, or the fallback index is -1.
    /// </summary>
    static void AddUnlock(int level, string name)
    {
        Level target = levelsManager.allLevels.Find(l => l.level == level);
        if (target == null) target = levelsManager.allLevels[levelsManager.allLevels.Count - 1];
        if (target.whatToUnlock == null) target.whatToUnlock = new List<Unlock>();
        // The icon name removes spaces: "Steam Dragon" becomes "SteamDragonIcon", which is the
        // same name AddDragon uses for that dragon's icon (id + "Icon").
        target.whatToUnlock.Add(new Unlock { name = name, icon = Icon(name.Replace(" ", "") + "Icon") });
    }

    /// <summary>The town's sell button on an animated menu, which closes the menu (its contents go back out of "Animator").</summary>
    static Button MenuSellButton(GameObject menu)
    {
        var sell = SellButton(menu.transform);
        // The close listener is added on top of whatever SellButton attaches. The menu must carry
        // a CanvasAnimator, so this suits the canvases made by AnimatedCanvas.
        sell.onClick.AddListener(() => menu.GetComponent<CanvasAnimator>().Close());
        return sell;
    }

    // ---- the canvases ----

    static void BuildDragonCanvases()
    {
        var menu = buildingMenu;
        var dp = dragonsPlacement;

        // The dragons' shop and the placing bar.
        allDragonsCanvas = AnimatedCanvas("AllDragonsCanvas");
        // One buy button per type that can be unlocked. Types with unlocksAtLevel 0 (Banana,
        // Golden, Photonic, Healer, Santa) get none, which leaves Fire, Water and Steam in the
        // shop.
        foreach (var dragon in dp.allDragonsType)
        {
            if (dragon.unlocksAtLevel == 0) continue;
            // The id is copied into a loop-local so that each button's lambda places its own type.
            string id = dragon.identificationName;
            var buy = Btn(id, allDragonsCanvas.transform, () => dp.InstaniateDragon(id));
            Label("Text", buy.transform, dragon.name + " " + dragon.cost);
        }
        CloseButton(allDragonsCanvas);
        dp.allDragonsCanvas = allDragonsCanvas;
        // The placing bar starts hidden. Its Done button ends the placement that a buy button
        // started through InstaniateDragon.
        dp.dragonCanvas = Ui("DragonCanvas", canvas, false);
        Btn("DoneButton", dp.dragonCanvas.transform, () => dp.StopDragon());

        // Habitat: title, icon, space, three dragon buttons (icon with a breeding mark, move button), money.
        var habitat = AnimatedCanvas("HabitatCanvas");
        Label("Title", habitat.transform);
        Ui("Image", habitat.transform).AddComponent<Image>();
        Label("SpaceText", habitat.transform);
        Label("DragonsText", habitat.transform);
        var dragons = Ui("Dragons", habitat.transform).transform;
        // Three fixed dragon slots, Dragon0 to Dragon2. In each, the breeding mark and the move
        // button start hidden.
        for (int i = 0; i < 3; i++)
        {
            var slot = Btn("Dragon" + i, dragons);
            var icon = Ui("Icon", slot.transform);
            icon.AddComponent<Image>();
            Ui("Breeding", icon.transform, false).AddComponent<Image>();
            Btn("MoveButton", slot.transform, null, false);
        }
        Label("CurrentMoney", habitat.transform);
        Label("MaxMoney", habitat.transform);
        Label("MoneyPerMinuteText", habitat.transform);
        MenuSellButton(habitat);
        CloseButton(habitat);
        menu.habitatCanvas = habitat;

        // Farm and gems extractor share one layout and differ only in name and upgrade action.
        // Each pair of icons gives the plain and the upgraded look.
        menu.farmCanvas = ProductionCanvas("FarmCanvas", () => menu.UpgradeFarm());
        menu.gemsExtractorCanvas = ProductionCanvas("GemsExtractorCanvas", () => menu.UpgradeGemsExtractor());
        menu.farmIcon = Icon("FarmIcon");
        menu.upgradedFarmIcon = Icon("UpgradedFarmIcon");
        menu.gemsExtractorIcon = Icon("GemsExtractorIcon");
        menu.upgradedGemsExtractorIcon = Icon("UpgradedGemsExtractorIcon");

        // Breeding cave: the list of dragons (dragged from the content into one of the two slots) and the breed button.
        var cave = AnimatedCanvas("BreedingCaveCanvas");
        var scroll = Ui("Scroll", cave.transform);
        var viewport = Ui("Viewport", scroll.transform);
        // Dragons are listed in Content inside Scroll/Viewport. The two parent slots carry
        // SlotDrop so that a dragged entry can be dropped onto them.
        menu.breedingSlotsContent = Ui("Content", viewport.transform).transform;
        menu.slot1 = Ui("ParentSlot1", cave.transform).transform;
        menu.slot1.gameObject.AddComponent<Image>();
        menu.slot1.gameObject.AddComponent<SlotDrop>();
        menu.slot2 = Ui("ParentSlot2", cave.transform).transform;
        menu.slot2.gameObject.AddComponent<Image>();
        menu.slot2.gameObject.AddComponent<SlotDrop>();
        Btn("BreedButton", cave.transform, () => menu.StartBreeding());
        MenuSellButton(cave);
        var caveClose = CloseButton(cave);
        // Closing the cave runs CloseBreeding in addition to the close that CloseButton sets up.
        caveClose.onClick.AddListener(() => menu.CloseBreeding());
        menu.breedingCaveCanvas = cave;

        // The list entry's Dragon child carries both drag behaviours and a CanvasGroup, and its
        // Habitat child shows where the dragon lives.
        var slotPrefab = Engine.Prefab("BreedingSlot");
        slotPrefab.AddComponent<Image>();
        var draggable = Ui("Dragon", slotPrefab.transform);
        draggable.AddComponent<Image>();
        draggable.AddComponent<CanvasGroup>();
        draggable.AddComponent<AllDragonDrag>();
        draggable.AddComponent<BreedingDragonDrag>();
        Ui("Habitat", draggable.transform).AddComponent<Image>();
        menu.slotPrefab = slotPrefab;

        var breeding = Ui("BreedingCanvas", canvas, false);
        Label("RemainingTime", breeding.transform);
        var speedUp = Btn("SpeedUpButton", breeding.transform, () => menu.SpeedUpBreeding());
        Label("Text", speedUp.transform);
        CloseButton(breeding);
        menu.breedingCanvas = breeding;

        var hatch = Ui("HatchEggCanvas", canvas, false);
        // Hatching calls HatchEggUI(false) and then hides the canvas. Closing without hatching
        // goes through CloseEggUI instead.
        Btn("HatchButton", hatch.transform, () => { menu.HatchEggUI(false); hatch.SetActive(false); });
        CloseButton(hatch).onClick.AddListener(() => menu.CloseEggUI());
        menu.hatchEggCanvas = hatch;

        // Park: space and one button per place (icon with its grown mark, information button).
        var park = AnimatedCanvas("ParkCanvas");
        Label("SpaceText", park.transform);
        var parkDragons = Ui("Dragons", park.transform).transform;
        // Three places, Place0 to Place2. Unlike the habitat's breeding mark, the Grown mark and
        // the info button start visible, and the info button gets no action here.
        for (int i = 0; i < 3; i++)
        {
            var place = Btn("Place" + i, parkDragons);
            var icon = Ui("Icon", place.transform);
            icon.AddComponent<Image>();
            Ui("Grown", icon.transform).AddComponent<Image>();
            Btn("InfoButton", place.transform);
        }
        MenuSellButton(park);
        CloseButton(park);
        menu.parkCanvas = park;

        var grow = Ui("GrowParkCanvas", canvas, false);
        Label("RemainingTime", grow.transform);
        // This speed-up button gets no listener here, unlike the breeding canvas's button, which
        // calls SpeedUpBreeding.
        var growSpeedUp = Btn("SpeedUpButton", grow.transform);
        Label("Text", growSpeedUp.transform);
        CloseButton(grow);
        menu.growParkCanvas = grow;

        var move = Ui("DragonMoveCanvas", canvas, false);
        Btn("CancelButton", move.transform, () => menu.StopMoving());
        menu.dragonMoveCanvas = move;

        var leaves = Engine.Prefab("LeafFallParticles");
        leaves.AddComponent<ParticleSystem>();
        menu.leafFallParicles = leaves;
    }

    /// <summary>
    /// A hidden canvas holding an image, the three money labels, an upgrade button wired to the
    /// given action, and sell and close buttons. Because it is not made by AnimatedCanvas, it uses
    /// the plain SellButton rather than MenuSellButton.
    /// </summary>
    static GameObject ProductionCanvas(string name, UnityEngine.Events.UnityAction upgrade)
    {
        var go = Ui(name, canvas, false);
        Ui("Image", go.transform).AddComponent<Image>();
        Label("CurrentMoney", go.transform);
        Label("MaxMoney", go.transform);
        Label("MoneyPerMinuteText", go.transform);
        Btn("UpgradeButton", go.transform, upgrade);
        SellButton(go.transform);
        CloseButton(go);
        return go;
    }

    // ---- the managers ----

    static void BuildDragonManagers()
    {
        // Dragopedia: the count of each type, the grid of a type, a dragon's information page.
        var pedia = dragopediaManager;
        // The dragopedia canvas starts hidden and is opened by the HUD's dragopedia button, which
        // is wired at the end of this block.
        dragopediaCanvas = Ui("DragopediaCanvas", canvas, false);
        pedia.canvas = dragopediaCanvas;
        pedia.title = Label("Title", dragopediaCanvas.transform);
        var types = new List<GameObject>();
        foreach (var type in new[] { "Fire", "Water", "Legendary" })
        {
            // The "Legendary" button opens the grid named "Master". Fire and Water open grids
            // named after themselves.
            string grid = type == "Legendary" ? "Master" : type;
            var button = Btn(type + "Type", dragopediaCanvas.transform, () => pedia.SetDragopediaDragonsButtons(grid));
            Label("Count", button.transform);
            types.Add(button.gameObject);
        }
        // The types array keeps the order Fire, Water, Legendary.
        pedia.types = types.ToArray();
        pedia.content = Ui("Content", dragopediaCanvas.transform).transform;
        CloseButton(dragopediaCanvas);
        pedia.informationCanvas = Ui("DragonInformationCanvas", canvas);
        var entry = Engine.Prefab("DragopediaDragon");
        entry.AddComponent<Image>();
        entry.AddComponent<Button>();
        Ui("Image", entry.transform).AddComponent<Image>();
        Ui("Egg", entry.transform).AddComponent<Image>();
        Label("Text", entry.transform, "?");
        pedia.dragopediaDragonPrefab = entry;
        var info = Engine.Prefab("DragonInformation");
        Label("Name", info.transform);
        Ui("Image", info.transform).AddComponent<Image>();
        Label("Information", info.transform, "Elements: x1\nCoins/minute: x2\nHealth: x3\nDamage: x4\nSpeed: x5\nFight: x6");
        Btn("CloseButton", info.transform);
        pedia.dragonInformationPrefab = info;
        var dragopediaButton = tutorialManager.dragopediaButton.GetComponent<Button>();
        // Opening the dragopedia also recounts the unlocked dragons, so the Count labels are
        // refreshed on every opening.
        dragopediaButton.onClick.AddListener(() => { dragopediaCanvas.SetActive(true); pedia.SetTotalUnlockedDragons(); });

        // Selling dragons and the two daily requests.
        dragonSelling = Obj("DragonSelling").AddComponent<DragonSelling>();
        var ds = dragonSelling;
        ds.allDragons = allDragons;
        ds.dragonPlacement = dragonsPlacement;
        ds.floatingText = floatingText;
        ds.soundsManager = soundsManager;
        ds.shopButton = tutorialManager.shopButton;
        dragonSellingCanvas = Ui("DragonSellingCanvas", canvas, false);
        var sellScroll = Ui("Scroll", dragonSellingCanvas.transform);
        ds.dragonScrollList = sellScroll.transform;
        // Sale entries go into Content, which sits under Scroll/Viewport. dragonScrollList holds
        // the Scroll itself.
        ds.dragonsContent = Ui("Content", Ui("Viewport", sellScroll.transform).transform).transform;
        // The request panel starts hidden, while "No special request" starts visible.
        var request = Ui("Request", dragonSellingCanvas.transform, false);
        foreach (var which in new[] { "FirstRequest", "SecondRequest" })
            Ui("Image", Ui(which, request.transform).transform).AddComponent<Image>();
        Label("RemainingTime", request.transform);
        var noRequest = Ui("NoRequest", dragonSellingCanvas.transform);
        Label("Text", noRequest.transform, "No special request");
        var completed = Ui("RequestCompleted", dragonSellingCanvas.transform, false);
        completed.AddComponent<Animator>();
        Btn("GiftButton", completed.transform, () => ds.OpenGift());
        CloseButton(dragonSellingCanvas);
        // Opening the sell canvas from the HUD also fills it through AddDragons, each time it is
        // opened.
        Btn("SellDragonsButton", hudCanvas.transform, () => { dragonSellingCanvas.SetActive(true); ds.AddDragons(); });

        var confirm = AnimatedCanvas("SellDragonCanvas");
        Label("Text", confirm.transform);
        // The confirm button gets no listener here.
        Btn("ConfirmButton", confirm.transform);
        CloseButton(confirm);
        ds.confirmCanvas = confirm;
        ds.rewardCanvas = Ui("GiftRewardCanvas", canvas);
        foreach (var reward in new[] { "CoinsReward", "GemsReward" })
        {
            // Both reward panels start hidden. Each panel's close hides only that panel, which the
            // loop-local captures.
            var panel = Ui(reward, ds.rewardCanvas.transform, false);
            Label("Description", panel.transform);
            Btn("CloseButton", panel.transform, () => panel.SetActive(false));
        }
        var selling = Engine.Prefab("SellingDragon");
        selling.AddComponent<Image>();
        selling.AddComponent<Button>();
        Ui("Image", selling.transform).AddComponent<Image>();
        Ui("Original", selling.transform).AddComponent<Image>();
        ds.sellingDragonPrefab = selling;
        ds.textPrefab = Engine.Prefab("SellingText");

        // Exchanging gems for coins.
        exchangeManager = Obj("ExchangeManager").AddComponent<ExchangeManager>();
        var em = exchangeManager;
        em.floatingText = floatingText;
        em.soundsManager = soundsManager;
        // The big exchange pays more per gem: 1000/10 = 100 coins per gem against 12000/100 = 120.
        em.allExchanges.Add(new Exchange { identificationName = "SmallExchange", costInGems = 10, earningInCoins = 1000 });
        em.allExchanges.Add(new Exchange { identificationName = "BigExchange", costInGems = 100, earningInCoins = 12000 });
        // Its buttons stand in the shop's resources panel (the shop area moves this panel there).
        var resources = Ui("Exchanges", Ui("ExchangePanel").transform);
        // The panel is made at the root, not under the canvas.
        em.resourcesCanvas = (RectTransform)resources.transform;
        foreach (var exchange in em.allExchanges)
        {
            string id = exchange.identificationName;
            // The button label reads "10 gems: 1000 coins" for the small exchange. The id is
            // captured so that each button runs its own exchange.
            Label("Text", Btn(id, resources.transform, () => em.ExecuteExchange(id)).transform, exchange.costInGems + " gems: " + exchange.earningInCoins + " coins");
        }
        var confirmExchange = Ui("ConfirmExchangeCanvas", canvas, false);
        Label("Title", confirmExchange.transform);
        // The confirmation is carried out first, and then the dialog hides itself.
        Btn("ConfirmButton", confirmExchange.transform, () => { em.ConfirmExchange(); confirmExchange.SetActive(false); });
        CloseButton(confirmExchange);
        em.confirmExchangeCanvas = confirmExchange;
    }

    // ---- the town's buildings: their dragon fields ----

    static void WireDragonBuildings()
    {
        // The town gives its buildings their places, rates and coins; the dragon parts that are still unset are filled here.
        hearthPrefab = Engine.Prefab("Hearth");
        // The heart is a child of the hearth prefab and carries HearthDestroyer and an animator
        // event.
        var heart = Obj("Heart", hearthPrefab.transform);
        heart.AddComponent<HearthDestroyer>();
        heart.AddComponent<Animator>().AddEvent("", "Destroy", 1f);   // a heart goes before the egg comes, so the egg is the cave's child 0 when hatched

        // Values a prefab already has are kept. Only empty names, missing or short place lists,
        // zero limits and null collectables are replaced.
        foreach (var pair in buildingPrefabs)
        {
            var prefab = pair.Value;
            var habitat = prefab.GetComponent<HabitatIdentifier>();
            if (habitat != null)
            {
                // "FireHabitat" becomes "Fire Habitat".
                if (habitat.habitatName == "") habitat.habitatName = pair.Key.Replace("Habitat", " Habitat");
                // If the spawn list is shorter than maxSpace it is replaced whole. For maxSpace 3,
                // Places gives (-2,1,0), (0,1,0) and (2,1,0).
                if (habitat.spawnPos.Length < habitat.maxSpace) habitat.spawnPos = Places(habitat.maxSpace);
                if (habitat.maxMoney == 0) habitat.maxMoney = 200;
                // Each building prefab gets its own Collectable call.
                if (habitat.coinPrefab == null) habitat.coinPrefab = Collectable("Coin");
            }
            var farm = prefab.GetComponent<FarmIdentifier>();
            if (farm != null && farm.coinPrefab == null) farm.coinPrefab = Collectable("Coin");
            var gems = prefab.GetComponent<GemsextractorIdentifier>();
            if (gems != null && gems.gemPrefab == null) gems.gemPrefab = Collectable("Gem");
            var cave = prefab.GetComponent<BreedingCaveIdentifier>();
            if (cave != null)
            {
                // Every cave gets the same eggTypes list object, filled in BuildDragonTypes.
                cave.eggsType = eggTypes;
                if (cave.spawnPos.Length < 2) cave.spawnPos = Places(2);
                cave.hearthPrefab = hearthPrefab;
                // If several prefabs carry BreedingCaveIdentifier, the dragopedia keeps the last
                // one visited.
                dragopediaManager.breedingCave = prefab;
            }
            var park = prefab.GetComponent<ParkIdentifier>();
            if (park != null)
            {
                // A park with maxSpace 0 gets 3, before its places are checked against that size.
                if (park.maxSpace == 0) park.maxSpace = 3;
                if (park.spawnPos.Length < park.maxSpace) park.spawnPos = Places(park.maxSpace);
            }
        }
    }

    /// <summary>
    /// Places are spaced 2 apart along x at height 1, starting at x = -2. Count 2 gives x = -2 and
    /// 0, and count 0 gives an empty array.
    /// </summary>
    static Vector3[] Places(int count)
    {
        var places = new Vector3[count];
        for (int i = 0; i < count; i++) places[i] = new Vector3(-2 + 2 * i, 1, 0);
        return places;
    }

    /// <summary>A coin or gem over a full building: a tap plays its exit, whose clip ends by destroying it.</summary>
    static GameObject Collectable(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<CoinDestroyer>();
        prefab.AddComponent<Animator>().AddEvent("canExit", "Destroy", 0.5f);
        return prefab;
    }

    // ---- the golden tree and the banana slot ----

    static void BuildGoldenTree()
    {
        // The manager gets the tree prefab and the cave prefab here. The two slots it plants on
        // are made below.
        goldenTreeManager = Obj("GoldenTreeManager").AddComponent<GoldenTreeManager>();
        var tree = Engine.Prefab("GoldenTree");
        // The "GoldenTree" tag is set on the prefab.
        tree.tag = "GoldenTree";
        tree.transform.localPosition = new Vector3(0, 5, 0);
        tree.AddComponent<MeshFilter>();
        tree.AddComponent<MeshRenderer>();
        // The 8×10×8 box covers the tree, which is raised 5 units.
        tree.AddComponent<BoxCollider>().size = new Vector3(8, 10, 8);
        var identifier = tree.AddComponent<GoldenTreeIdentifier>();
        identifier.durationOfGoldification = 0.02f;   // hours: 72 seconds
        identifier.eggRelativePosition = new Vector3(0, 3, 0);
        identifier.rootMesh = new Mesh { name = "Root" };
        identifier.rootMaterial = new Material((Shader)null) { name = "Root" };
        var goldenEgg = Engine.Prefab("GoldenEgg");
        goldenEgg.AddComponent<MeshRenderer>();
        identifier.goldenEgg = goldenEgg;
        Obj("Sparkles", tree.transform).AddComponent<ParticleSystem>();   // child 0
        goldenTreeManager.goldenTreePrefab = tree;
        GameObject cavePrefab;
        // The cave is null if the town registered no "BreedingCave", so the town's buildings must
        // be in buildingPrefabs before this runs.
        goldenTreeManager.breedingCavePrefab = buildingPrefabs.TryGetValue("BreedingCave", out cavePrefab) ? cavePrefab : null;

        // Slots for the tree: tagged "Slot" (SaveManager finds the tree's slot again among the slots), out of the
        // area where the shop puts new buildings.
        for (int i = 0; i < 2; i++)
        {
            // The two slots sit at x = -250, at z = -20 and z = 20, each a 10×1×10 box.
            var slot = Obj("GoldenTreeSlot" + i);
            slot.tag = "Slot";
            slot.transform.position = new Vector3(-250, 0, -20 + 40 * i);
            slot.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            slot.AddComponent<GoldenTreeSlot>();
        }
    }

    static void BuildBananaSlot()
    {
        // A single slot is tagged like the golden tree's slots, at (-150, 0, -150).
        var slot = Obj("BananaSlot");
        slot.tag = "Slot";
        slot.transform.position = new Vector3(-150, 0, -150);
        slot.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        slot.AddComponent<BananaSlot>();
        var banana = Obj("Banana", slot.transform);
        // The banana sits at (4, 1, 4) relative to the slot.
        banana.transform.localPosition = new Vector3(4, 1, 4);
        banana.AddComponent<BoxCollider>();
        // Kinematic and without gravity, the banana's body is never moved by physics, but its
        // collider still takes part in collisions and raycasts.
        var body = banana.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
    }
}
