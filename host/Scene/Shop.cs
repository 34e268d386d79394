// The shop area of the scene: the shop's resources tab with the in-app purchases (InAppPurchaseManager: price texts,
// buy buttons, restore, the offers' buy buttons, the purchase-completed canvas) and the rewarded ads, the
// notifications' channel (NotificationManager), and the tutorial's remaining fields and the step calls that the
// scene's buttons make.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    public static InAppPurchaseManager inAppPurchaseManager;
    public static NotificationManager notificationManager;
    public static GameObject resourcesCanvas, purchaseCompletedCanvas, shopCanvas;

    static partial void BuildShop()
    {
        BuildPurchases();
        notificationManager = Obj("NotificationManager").AddComponent<NotificationManager>();
        WireTutorial();
    }

    // ---- the shop's tabs (made by the town area): each tab's tutorial step ----

    static void WireShopTabs()
    {
        var t = tutorialManager;
        shopCanvas = Child(canvas.gameObject, "ShopCanvas");
        if (shopCanvas == null) return;
        t.buildings = Child(shopCanvas, "BuildingsTab");
        t.habitats = Child(shopCanvas, "HabitatsTab");
        t.dragons = Child(shopCanvas, "DragonsTab");
        t.resources = Child(shopCanvas, "ResourcesTab");
        // The dragons tab is a tab, as the others: the tutorial shows and hides it; it hands over to the dragons' list.
        if (t.dragons != null)
        {
            var dragonsTab = t.dragons.GetComponent<Button>();
            dragonsTab.onClick.RemoveAllListeners();
            dragonsTab.onClick.AddListener(() => { shopCanvas.SetActive(false); dragonsPlacement.allDragonsCanvas.SetActive(true); });
        }
        Step(t.shopButton, t.FirstShop);
        Step(t.buildings, t.FirstBuildings);
        Step(t.habitats, t.FirstHabitat);
        Step(t.dragons, t.FirstHabitat);
    }

    // ---- the tutorial: its remaining fields, the objects it hides, and the steps that the scene's buttons call ----

    static void WireTutorial()
    {
        var t = tutorialManager;
        var menu = buildingMenu;
        WireShopTabs();
        t.fireHabitat = Child(buildingPlacement.habitatsCanvas, "BuyFireHabitat");
        t.waterHabitat = Child(buildingPlacement.habitatsCanvas, "BuyWaterHabitat");
        t.fireDragon = Child(dragonsPlacement.allDragonsCanvas, "FireDragon");
        t.waterDragon = Child(dragonsPlacement.allDragonsCanvas, "WaterDragon");
        t.farm = Child(buildingPlacement.buildingsCanvas, "BuyFarm");
        t.breedingCave = Child(buildingPlacement.buildingsCanvas, "BuyBreedingCave");
        t.park = Child(buildingPlacement.buildingsCanvas, "BuyPark");
        var hallClose = Child(menu.hallCanvas, "CloseButton");
        if (hallClose != null) t.hallCloseButton = hallClose.GetComponent<Button>();
        t.breedingCaveCloseButton = Child(menu.breedingCaveCanvas, "CloseButton");
        t.breedingCaveSellButton = Child(menu.breedingCaveCanvas, "SellButton");
        t.hatchCloseButton = Child(menu.hatchEggCanvas, "CloseButton");
        t.dragopedia = dragopediaManager.canvas;
        t.battleButton.AddComponent<Animator>();
        Ui("Hand", t.pointer).AddComponent<Animator>();   // the pointer's swipe animation

        // What the tutorial hides while it runs (and shows again at its end): the HUD's other buttons, the shop's other
        // tabs and the items that it shows one at a time.
        foreach (Transform child in hudCanvas.transform)
            if (child.GetComponent<Button>() != null && child.gameObject != t.shopButton) child.tag = "OnTutorialDeactive";
        foreach (var list in new[] { buildingPlacement.buildingsCanvas, buildingPlacement.habitatsCanvas, dragonsPlacement.allDragonsCanvas })
            foreach (Transform item in list.transform)
                if (item.GetComponent<Button>() != null && item.name != "CloseButton") item.tag = "OnTutorialDeactive";
        foreach (var shown in new[] { t.farm, t.fireHabitat, t.fireDragon })
            if (shown != null) shown.tag = "Untagged";
        if (shopCanvas != null)
            foreach (Transform tab in shopCanvas.transform)
                if (tab.gameObject != t.buildings && tab.name != "CloseButton") tab.tag = "OnTutorialDeactive";

        // The steps: each runs after the button's own action.
        Step(t.farm, t.FirstFarm);
        Step(t.breedingCave, t.FirstBreedingCave);
        Step(t.park, t.FirstPark);
        Step(t.fireHabitat, t.FirstHabitatPlace);
        Step(t.waterHabitat, t.FirstHabitatPlace);
        Step(t.fireDragon, t.FirstHabitatPlace);
        Step(t.waterDragon, t.FirstHabitatPlace);
        Step(Child(buildingPlacement.buildCanvas, "ConfirmButton"), t.FirstConfermFarm);
        Step(Child(dragonsPlacement.dragonCanvas, "DoneButton"), t.FirstHallUpgrade);
        Step(Child(menu.hallCanvas, "UpgradeButton"), t.HallUpgraded);
        Step(Child(menu.breedingCaveCanvas, "BreedButton"), t.FirstBreed);
        Step(Child(menu.breedingCanvas, "SpeedUpButton"), t.FirstBreedingSpeed);
        Step(Child(menu.hatchEggCanvas, "HatchButton"), t.FirstHatch);
        Step(t.dragopediaButton, t.FirstDragopedia);
    }

    /// <summary>A child that the tutorial needs; a missing one is logged (the tutorial then stops there), not thrown.</summary>
    static GameObject Child(GameObject parent, string name)
    {
        var child = parent.transform.Find(name);
        if (child == null) Debug.LogWarning("Shop: the tutorial needs " + parent.name + "/" + name);
        return child == null ? null : child.gameObject;
    }

    static void Step(GameObject button, UnityAction step)
    {
        if (button != null) button.GetComponent<Button>().onClick.AddListener(step);
    }

    // ---- in-app purchases and rewarded ads ----

    static void BuildPurchases()
    {
        var iap = inAppPurchaseManager = Obj("InAppPurchaseManager").AddComponent<InAppPurchaseManager>();
        iap.levelsManager = levelsManager;
        // The chicken offer (bought, or from the battle shop) unlocks these two special unlocks of the first level.
        foreach (var name in new[] { "Chicken Habitat", "Chicken Dragon" })
            levelsManager.allLevels[0].whatToUnlock.Add(new Unlock { name = name, specialUnlock = true });

        purchaseCompletedCanvas = Ui("PurchaseCompletedCanvas", canvas, false);
        Label("Text", purchaseCompletedCanvas.transform, "Thank you for your purchase!");
        Btn("CloseButton", purchaseCompletedCanvas.transform, () => purchaseCompletedCanvas.SetActive(false));
        iap.completedCanvas = purchaseCompletedCanvas;

        // The shop's resources tab: the gem packs, the starter pack, the two rewarded videos and restore.
        resourcesCanvas = Ui("ResourcesCanvas", canvas, false);
        var content = resourcesCanvas.transform;
        iap.gemsStackText = BuyButton("GemsStack", content, iap.BuyGemsStack);
        iap.gemsBagText = BuyButton("GemsBag", content, iap.BuyGemsBag);
        iap.gemsChestText = BuyButton("GemsChest", content, iap.BuyGemsChest);
        iap.gemsMountainText = BuyButton("GemsMountain", content, iap.BuyGemsMountain);
        iap.gemsSafeText = BuyButton("GemsSafe", content, iap.BuyGemsSafe);
        iap.starterPackText = BuyButton("StarterPack", content, iap.BuyStarterPack);   // its button hides once bought
        Label("Text", Btn("WatchVideoCoins", content, iap.ShowRewardedVideoCoins).transform, "200 coins");
        Label("Text", Btn("WatchVideoGems", content, iap.ShowRewardedVideoGems).transform, "30 gems");
        Btn("RestoreButton", content, iap.RestorePurchases);
        exchangeManager.resourcesCanvas.parent.SetParent(content, false);   // the exchanges (made by the dragons area)
        Btn("CloseButton", content, () => resourcesCanvas.SetActive(false));

        // The offers' canvases (made by the base scene) get their buy buttons.
        iap.chickenOfferText = BuyButton("BuyButton", saveManager.specialOfferCanvas.transform, iap.BuyChickenOffer);
        iap.doubleStackText = BuyButton("BuyButton", saveManager.doubleStackCanvas.transform, iap.BuyDoubleStackOffer);
        iap.supplyDropsPackText = BuyButton("BuyButton", saveManager.supplyDropsPackCanvas.transform, iap.BuySupplyDropsOffer);
        iap.goldenPackText = BuyButton("BuyButton", saveManager.goldenPackCanvas.transform, iap.BuyGoldenOffer);
        var christmasOffer = Ui("ChristmasOfferCanvas", canvas, false);
        Btn("CloseButton", christmasOffer.transform, () => christmasOffer.SetActive(false));
        iap.christmasOfferText = BuyButton("BuyButton", christmasOffer.transform, iap.BuyChristmasOffer);
        if (christmasManager != null && christmasManager.offerButton != null)
            christmasManager.offerButton.GetComponent<Button>().onClick.AddListener(() => christmasOffer.SetActive(true));
    }

    /// <summary>A buy button with its "Price" text, which the store's localized price fills.</summary>
    static Text BuyButton(string name, Transform parent, UnityAction buy)
    {
        return Label("Price", Btn(name, parent, buy).transform);
    }
}
