// The production area of the scene: spells (SpellsManager, the spell factory's canvas and spawns), research
// (ResearchManager, the facility's canvases, its trigger and ResearchParticles), training (TrainingCampManager and
// its canvases), supply drops (the platform's drops with parachute, rigidbody and rewards, the reward canvases) and
// the builder dragons (BuilderDragonsManager). The buildings themselves come from the town area (buildingPrefabs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static SpellsManager spellsManager;
    public static ResearchManager researchManager;
    public static TrainingCampManager trainingCampManager;
    public static BuilderDragonsManager builderDragonsManager;
    /// <summary>The spells' prefabs by type: the battle area fills their SpellController effect fields.</summary>
    public static readonly Dictionary<SpellType, GameObject> spellPrefabs = new Dictionary<SpellType, GameObject>();

    static GameObject producingSpellPrefab, spellParticlesPrefab, teslaParticlesPrefab, parachutePrefab;
    static readonly List<Research> allResearches = new List<Research>();
    static readonly List<SupplyDrop> allSupplyDrops = new List<SupplyDrop>();

    static partial void BuildProduction()
    {
        BuildBuilderDragons();
        BuildSpells();
        BuildResearch();
        BuildTraining();
        BuildSupplyDrops();
        WireProductionBuildings();
    }

    // ---- builder dragons: index = the "BuilderDragon" pref; buildingSpeed scales the building time ----

    static void BuildBuilderDragons()
    {
        builderDragonsManager = Obj("BuilderDragonsManager").AddComponent<BuilderDragonsManager>();
        string[] names = { "Builder Dragon", "Bronze Builder Dragon", "Silver Builder Dragon", "Gold Builder Dragon",
            "Ruby Builder Dragon", "Emerald Builder Dragon", "Diamond Builder Dragon", "Master Builder Dragon" };
        for (int i = 0; i < names.Length; i++)
        {
            var prefab = Engine.Prefab(names[i].Replace(" ", ""));
            prefab.AddComponent<MeshRenderer>();
            prefab.AddComponent<Animator>();
            builderDragonsManager.builderDragons.Add(new BuilderDragon
            {
                name = names[i], prefab = prefab, buildingSpeed = 1f - 0.1f * i, icon = Icon(names[i].Replace(" ", "") + "Icon"),
            });
        }
    }

    // ---- spells ----

    static void BuildSpells()
    {
        spellsManager = Obj("SpellsManager").AddComponent<SpellsManager>();
        var sm = spellsManager;
        sm.floatingText = floatingText;

        // The factory's canvas: a button per spell (its "Black" cover while locked, its information button), the
        // queue (Producing/Viewport/Content) with the speed-up button beside it, whose text starts as "x".
        var factory = Ui("SpellFactoryCanvas", canvas, false);
        var spells = Ui("Spells", factory.transform).transform;
        var producing = Ui("Producing", factory.transform).transform;
        sm.spellProducingContent = Ui("Content", Ui("Viewport", producing).transform);
        Label("Text", Btn("SpeedUpButton", producing, () => spellsManager.SpeedUpSpells(), false).transform, "x");
        CloseButton(factory);
        buildingMenu.spellFactoryCanvas = factory;

        var info = Ui("SpellInformationCanvas", canvas, false);
        Label("Title", info.transform);
        Ui("Image", info.transform).AddComponent<Image>();
        Label("Description", info.transform);
        Ui("Lock", info.transform, false).AddComponent<Image>();
        CloseButton(info);
        sm.spellInformationCanvas = info;

        producingSpellPrefab = Engine.Prefab("ProducingSpell");
        producingSpellPrefab.AddComponent<RectTransform>();
        producingSpellPrefab.AddComponent<Image>();
        Ui("Image", producingSpellPrefab.transform).AddComponent<Image>();
        Label("Text", producingSpellPrefab.transform);
        Btn("Remove", producingSpellPrefab.transform);
        sm.producingSpellPrefab = producingSpellPrefab;

        spellParticlesPrefab = Engine.Prefab("SpellParticles");
        spellParticlesPrefab.AddComponent<ParticleSystem>();

        //       type, cost (coins), production time (seconds), unlocks at level, description
        AddSpell(SpellType.Fire, 300, 60, 3, "Rains fireballs on the target.");
        AddSpell(SpellType.Shield, 400, 90, 3, "Shields your dragons.");
        AddSpell(SpellType.Rainbow, 500, 120, 4, "Heals your dragons in a circle.");
        AddSpell(SpellType.Wall, 600, 150, 5, "Raises a wall.");
        AddSpell(SpellType.Shrink, 700, 180, 6, "Shrinks the enemies.");
        AddSpell(SpellType.Skeletal, 800, 210, 7, "Calls skeletons.");
        AddSpell(SpellType.BlackHole, 900, 240, 8, "Pulls the enemies in.");
        AddSpell(SpellType.Hypernova, 1000, 300, 100, "Unlocked by research: a blast that pushes all away.");

        foreach (var spell in sm.allSpells)
        {
            string name = spell.name;
            var button = Btn(name.Replace(" ", ""), spells, () => spellsManager.ProduceSpell(name));
            Label("Text", button.transform, name + " " + spell.cost);
            Ui("Black", button.transform).AddComponent<Image>();
            Btn("Info", button.transform, () => spellsManager.GetSpellInformation(name));
            spell.realButton = button.gameObject;
        }
    }

    static void AddSpell(SpellType type, int cost, float seconds, int level, string description)
    {
        string name = System.Text.RegularExpressions.Regex.Replace(type.ToString(), "([a-z])([A-Z])", "$1 $2") + " Spell";
        var prefab = Engine.Prefab(type + "Spell");
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<BoxCollider>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<SpellController>().spellType = type;
        spellPrefabs[type] = prefab;
        spellsManager.allSpells.Add(new Spell
        {
            name = name, cost = cost, productionTime = seconds, unlocksAtLevel = level, prefab = prefab,
            icon = Icon(type + "SpellIcon"), description = description,
        });
    }

    // ---- research ----

    static void BuildResearch()
    {
        researchManager = Obj("ResearchManager").AddComponent<ResearchManager>();

        // name (the list's button and the panel under Reward), minutes, dragons spent, rewards (a building's
        // identificationName, whose limit rises by one, or a spell's name).
        allResearches.Add(new Research { name = "Frost", researchTime = 30, requirements = new[] { "Water Dragon" }, rewards = new[] { "WaterHabitat" } });
        allResearches.Add(new Research { name = "Mining", researchTime = 3, requirements = new[] { "Fire Dragon", "Water Dragon" }, rewards = new[] { "GemsExtractor" } });
        allResearches.Add(new Research { name = "Nova", researchTime = 5, requirements = new[] { "Water Dragon" }, rewards = new[] { "Hypernova Spell" } });

        // The facility's menu: CanvasAnimator (Close when a research starts); its content sits in "Animator", where
        // OpenResearch looks: the list, the Reward panel (Requirements, Unlocks, one panel per research), the
        // ResearchButton and the NoSelect text.
        var facility = AnimatedCanvas("ResearchFacilityCanvas");
        var animator = facility.transform.Find("Animator");
        var list = Ui("Researches", animator).transform;
        researchManager.content = Ui("Content", list).transform;
        var reward = Ui("Reward", animator, false).transform;
        Label("Requirements", reward, "Requirements");
        Label("Unlocks", reward, "Unlocks");
        foreach (var research in allResearches)
        {
            string name = research.name;
            Label("Text", Btn(name, researchManager.content, () => buildingMenu.OpenResearch(name)).transform, name);
            Label(name, reward, string.Join(", ", research.requirements) + " -> " + string.Join(", ", research.rewards));
        }
        Label("Text", Btn("ResearchButton", animator).transform, "Research");
        Label("NoSelect", animator, "Select a research");
        CloseButton(facility, animator);
        buildingMenu.researchFacilityCanvas = facility;

        var progress = Ui("ResearchCanvas", canvas, false);
        Label("RemainingTime", progress.transform);
        Label("Text", Btn("SpeedUpButton", progress.transform, () => { buildingMenu.SpeedUpResearch(); progress.SetActive(false); }).transform);
        CloseButton(progress);
        buildingMenu.researchCanvas = progress;

        // The altar: once every habitat type is owned its effect shows; a tap on the effect offers the facility, and
        // placing a facility puts the effect out (AltarManager.DisableEffect).
        var altar = Obj("Altar");
        altar.transform.position = new Vector3(30, 0, -25);
        var effect = Obj("AltarEffect", altar.transform);
        effect.transform.localPosition = new Vector3(0, 3, 0);
        var altarParticles = effect.AddComponent<ParticleSystem>();
        var altarMain = altarParticles.main;
        altarMain.playOnAwake = false;
        effect.AddComponent<BoxCollider>().enabled = false;
        altar.AddComponent<AltarManager>().altarEffect = altarParticles;

        var buy = Ui("BuyResearchFacilityCanvas", canvas, false);
        Label("Title", buy.transform, "Research Facility");
        Btn("BuyButton", buy.transform, () => { buy.SetActive(false); buildingPlacement.InstantiateBuilding("ResearchFacility"); });
        CloseButton(buy);
        buildingMenu.buyResearchFacilityCanvas = buy;

        // What flies from each spent dragon to the facility: named "Research<name>" by BuildingMenu; its kinematic
        // body and box enter the facility's trigger, which starts the research.
        var particles = Engine.Prefab("ResearchParticles");
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<BoxCollider>();
        var body = particles.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        particles.AddComponent<ResearchParticles>();
        buildingMenu.researchParticles = particles;

        teslaParticlesPrefab = Engine.Prefab("TeslaParticles");
        teslaParticlesPrefab.AddComponent<ParticleSystem>();
        teslaParticlesPrefab.transform.position = new Vector3(0, 3, 0);
    }

    // ---- training ----

    static void BuildTraining()
    {
        trainingCampManager = Obj("TrainingCampManager").AddComponent<TrainingCampManager>();
        var tm = trainingCampManager;
        tm.maximumLevel = 4;
        tm.costs = new[] { 1000, 3000, 6000 };
        tm.trainingTimes = new[] { 30f, 60f, 120f };   // minutes
        tm.trainTypes.Add(new TrainType { name = "Near", levels = TrainLevels(BoostType.Damage, 5, BoostType.Health, 50) });
        tm.trainTypes.Add(new TrainType { name = "Range", levels = TrainLevels(BoostType.AttackSpeed, 0.1f, BoostType.Healing, 5) });
        var icons = new List<Sprite>();
        foreach (BoostType boost in System.Enum.GetValues(typeof(BoostType))) icons.Add(Icon(boost + "Icon"));
        tm.boostsIcons = icons.ToArray();
        buildingMenu.trainingCampManager = tm;

        // The camp's menu: the book button (found directly under the canvas, kept at index 0 so that CanvasAnimator
        // never moves it into "Animator"), and the list of the owned dragon types.
        var camp = Ui("TrainingCampCanvas", canvas, false);
        Btn("BookButton", camp.transform, () => trainingCampManager.UseBook(), false);
        var animator = Ui("Animator", camp.transform);
        animator.AddComponent<Animator>();
        camp.AddComponent<CanvasAnimator>();
        buildingMenu.dragonsToTrainContent = Ui("Content", Ui("Viewport", Ui("Scroll", animator.transform).transform).transform).transform;
        CloseButton(camp, animator.transform);
        tm.trainingCampCanvas = camp;
        buildingMenu.trainingCampCanvas = camp;

        buildingMenu.dragonTrainingButtonPrefab = DragonButtonPrefab("DragonTrainingButton");

        // One dragon type's training: title, levels, cost (struck through while the book is on) and the two choices.
        var train = AnimatedCanvas("DragonToTrainCanvas");
        Label("Title", train.transform);
        Label("Level", train.transform);
        Label("Cost", train.transform);
        Ui("Strike", train.transform, false).AddComponent<Image>();
        Ui("Image", train.transform).AddComponent<Image>();
        for (int i = 1; i <= 2; i++)
        {
            var choice = Btn("Training" + i, train.transform);
            Label("Text", choice.transform);
            Ui("Image", choice.transform).AddComponent<Image>();
            Label("Value", choice.transform);
        }
        CloseButton(train);
        tm.dragonToTrainCanvas = train;

        var training = Ui("TrainingDragonsCanvas", canvas, false);
        Label("Title", training.transform);
        Label("RemainingTime", training.transform);
        Label("Text", Btn("SpeedUpButton", training.transform, () => { buildingMenu.SpeedUpTraining(); training.SetActive(false); }).transform);
        CloseButton(training);
        buildingMenu.trainingDragonsCanvas = training;
    }

    /// <summary>Three levels of two choices: the first choice grows by level, the second too.</summary>
    static List<NewLevel> TrainLevels(BoostType first, float firstAmount, BoostType second, float secondAmount)
    {
        var levels = new List<NewLevel>();
        for (int i = 1; i <= 3; i++)
            levels.Add(new NewLevel { choses = new[] { new BoostChose { boostType = first, amount = firstAmount * i }, new BoostChose { boostType = second, amount = secondAmount * i } } });
        return levels;
    }

    // ---- supply drops ----

    static void BuildSupplyDrops()
    {
        parachutePrefab = Engine.Prefab("Parachute");
        parachutePrefab.AddComponent<MeshRenderer>();
        parachutePrefab.AddComponent<Animator>();

        // name, gems, rewards (type, amount, min..max of the weighted roll). The builder drop always gives the
        // second builder dragon.
        AddSupplyDrop("Common Supply Drop", 10,
            new Reward { rewardType = RewardType.Money, amount = 500, min = 0f, max = 0.5f },
            new Reward { rewardType = RewardType.Gems, amount = 5, min = 0.5f, max = 0.7f },
            new Reward { rewardType = RewardType.TimeBonus, amount = 5, min = 0.7f, max = 0.85f },
            new Reward { rewardType = RewardType.Empty, min = 0.85f, max = 1f });
        AddSupplyDrop("Gold Supply Drop", 30,
            new Reward { rewardType = RewardType.Money, amount = 3000, min = 0f, max = 0.5f },
            new Reward { rewardType = RewardType.Gems, amount = 25, min = 0.5f, max = 0.8f },
            new Reward { rewardType = RewardType.TimeBonus, amount = 15, min = 0.8f, max = 0.95f },
            new Reward { rewardType = RewardType.Builder, amount = 1, min = 0.95f, max = 1f });
        AddSupplyDrop("Builder Supply Drop", 50,
            new Reward { rewardType = RewardType.Builder, amount = 2, min = 0f, max = 1f });

        // The platform's menu: the shop of drops and the orders (the drops bought, waiting to be deployed).
        var dropCanvas = AnimatedCanvas("SupplyDropCanvas");
        var animator = dropCanvas.transform.Find("Animator");
        Label("Text", Btn("SwitchButton", animator, () => buildingMenu.SwitchSupplyDropView()).transform, "Orders");
        var shop = Ui("Content", Ui("SupplyDrops", animator).transform).transform;
        Ui("Content", Ui("Orders", animator, false).transform);
        foreach (var drop in allSupplyDrops)
        {
            string name = drop.name;
            var button = Btn(name.Replace(" ", ""), shop, () => buildingMenu.BuySupplyDrop(name));
            var price = Label("Text", button.transform, drop.cost + " gems");
            price.gameObject.AddComponent<SupplyDropText>().supplyDropName = name;
            Btn("Info", button.transform, () => buildingMenu.OpenSupplyDropProbabilityCanvas(name));
        }
        CloseButton(dropCanvas, animator);
        buildingMenu.supplyDropCanvas = dropCanvas;

        var probability = Ui("SupplyDropProbabilityCanvas", canvas, false);
        var drops = Ui("Drops", probability.transform).transform;
        foreach (var drop in allSupplyDrops)
        {
            var lines = new List<string>();
            foreach (var reward in drop.prefab.GetComponent<SupplyDropController>().possibleRewards)
                lines.Add(reward.rewardType + " " + reward.amount + ": " + Mathf.RoundToInt((reward.max - reward.min) * 100) + "%");
            Label(drop.name, drops, string.Join(", ", lines));
        }
        CloseButton(probability);
        buildingMenu.supplyDropProbabilityCanvas = probability;

        // The reward canvases in RewardType order: coins, gems, time bonus, empty, builder.
        var rewards = new List<GameObject>();
        foreach (var kind in new[] { "Coins", "Gems", "TimeBonus", "Empty", "Builder" })
        {
            var panel = Ui(kind + "RewardCanvas", canvas, false);
            Label("Description", panel.transform, kind == "Empty" ? "The supply drop was empty" : "");
            if (kind == "Builder") Ui("Image", panel.transform).AddComponent<Image>();
            CloseButton(panel);
            rewards.Add(panel);
        }
        buildingMenu.supplyDropRewardCanvas = rewards.ToArray();
    }

    static void AddSupplyDrop(string name, int gems, params Reward[] rewards)
    {
        // A box that falls under its parachute (drag) until DeployCoroutine lowers the drag; it lands with
        // OnCollisionEnter on the platform. No children: the parachute becomes child 0 (its "canClose" trigger).
        var prefab = Engine.Prefab(name.Replace(" ", ""));
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
        prefab.AddComponent<Rigidbody>().drag = 1;
        prefab.AddComponent<SupplyDropController>().possibleRewards = new List<Reward>(rewards);
        allSupplyDrops.Add(new SupplyDrop { name = name, cost = gems, prefab = prefab });
    }

    // ---- the town's production buildings: their production fields ----

    static void WireProductionBuildings()
    {
        GameObject prefab;
        if (buildingPrefabs.TryGetValue("SpellFactory", out prefab))
        {
            var factory = prefab.GetComponent<SpellFactoryIdentifier>();
            factory.producingSpellPrefab = producingSpellPrefab;
            factory.spellParticlesPrefab = spellParticlesPrefab;
            // spawns[0]: the spell being made; spawns[i + 1]: the i-th finished one (up to 4 in the queue).
            factory.spawns = new[] { new Vector3(0, 2, 0), new Vector3(-2, 1, -2), new Vector3(2, 1, -2), new Vector3(-2, 1, 2), new Vector3(2, 1, 2), new Vector3(0, 1, 3) };
        }
        if (buildingPrefabs.TryGetValue("ResearchFacility", out prefab))
        {
            var facility = prefab.GetComponent<ResearchFacilityIdentfier>();
            facility.allResearches = allResearches;
            facility.teslaParticles = teslaParticlesPrefab;
            // Its box is a trigger: the "Research<name>" particles entering it start the research (a tap still hits it).
            ProdNeed<BoxCollider>(prefab).isTrigger = true;
            researchManager.researchFacilityIdentfier = facility;
        }
        if (buildingPrefabs.TryGetValue("TrainingCamp", out prefab))
        {
            // Child 0: the training particles; "DragonsBook": shown while the book is on.
            if (prefab.transform.childCount == 0 || prefab.transform.GetChild(0).GetComponent<ParticleSystem>() == null)
            {
                var particles = Obj("TrainingParticles", prefab.transform);
                var main = particles.AddComponent<ParticleSystem>().main;
                main.playOnAwake = false;
                particles.transform.SetSiblingIndex(0);
            }
            if (prefab.transform.Find("DragonsBook") == null)
                Obj("DragonsBook", prefab.transform, false).AddComponent<MeshRenderer>();
        }
        if (buildingPrefabs.TryGetValue("SupplyDropPlatform", out prefab))
        {
            var platform = prefab.GetComponent<SupplyDropPlatformIdentifier>();
            platform.allSupplyDrops = allSupplyDrops;
            platform.parachute = parachutePrefab;
            platform.parachuteOffset = new Vector3(0, 2, 0);
            platform.deployTime = 2;
            platform.randomCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        }
    }

    // ---- helpers ----

    static T ProdNeed<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
