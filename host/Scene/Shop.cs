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
    public static GameObject resourcesCanvas, purchaseCompletedCanvas;

    static partial void BuildShop()
    {
        BuildPurchases();
        notificationManager = Obj("NotificationManager").AddComponent<NotificationManager>();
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
        Btn("CloseButton", content, () => resourcesCanvas.SetActive(false));

        // The offers' canvases (made by the base scene) get their buy buttons.
        iap.chickenOfferText = BuyButton("BuyButton", saveManager.specialOfferCanvas.transform, iap.BuyChickenOffer);
        iap.doubleStackText = BuyButton("BuyButton", saveManager.doubleStackCanvas.transform, iap.BuyDoubleStackOffer);
        iap.supplyDropsPackText = BuyButton("BuyButton", saveManager.supplyDropsPackCanvas.transform, iap.BuySupplyDropsOffer);
        iap.goldenPackText = BuyButton("BuyButton", saveManager.goldenPackCanvas.transform, iap.BuyGoldenOffer);
        var christmasOffer = Ui("ChristmasOfferCanvas", canvas, false);
        Btn("CloseButton", christmasOffer.transform, () => christmasOffer.SetActive(false));
        iap.christmasOfferText = BuyButton("BuyButton", christmasOffer.transform, iap.BuyChristmasOffer);
    }

    /// <summary>A buy button with its "Price" text, which the store's localized price fills.</summary>
    static Text BuyButton(string name, Transform parent, UnityAction buy)
    {
        return Label("Price", Btn(name, parent, buy).transform);
    }
}
