/*
 * Sells in-app products through Unity IAP and grants rewarded-video bonuses through Unity Ads,
 * crediting everything through MoneyManager and player prefs. Start begins purchasing only while
 * no store controller is stored, then registers this component as an ads listener before
 * initializing ads. Once OnInitialized stores the controller, the Buy* button handlers go through
 * BuyProductID, and the store calls back into ProcessPurchase, which grants the content for the
 * matched product id and reports the purchase complete. Rewarded ads record rewardType before
 * showing, and OnUnityAdsDidFinish reads it to choose between coins and gems.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Money;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using VelvilorEngine.Prefs;

public class InAppPurchaseManager : MonoBehaviour, IStoreListener, IUnityAdsListener 
{
	/// <summary>
	/// Both fields are static, so a later instance of this component reuses the same store after a
	/// scene reload. IsInitialized needs both to be set.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	/// <summary>
	/// Used only by UnlockChickenSpecialOffer to find the chicken unlocks among every level.
	/// </summary>
	public LevelsManager levelsManager;
	/// <summary>
	/// Shown after a successful purchase by every branch of ProcessPurchase except the supply drops
	/// pack, which confirms with floating text instead.
	/// </summary>
	public GameObject completedCanvas;
	/// <summary>
	/// Price labels filled in OnInitialized. The parent of starterPackText is also hidden once the
	/// starter pack is owned.
	/// </summary>
	public Text gemsStackText;
	public Text gemsBagText;
	public Text gemsChestText;
	public Text gemsMountainText;
	public Text gemsSafeText;
	public Text chickenOfferText;
	public Text doubleStackText;
	public Text supplyDropsPackText;
	public Text goldenPackText;
	public Text christmasOfferText;
	public Text starterPackText;

	/// <summary>
	/// Product ids used for registration, purchase lookup and the ordinal, case-sensitive matching
	/// in ProcessPurchase, so each must equal the id configured in the store.
	/// </summary>
	public static string gemsstack = "gemsstack";
	public static string gemsbag = "gemsbag";
	public static string gemschest = "gemschest";
	public static string gemsmountain = "gemsmountain";
	public static string gemssafe = "gemssafe";
	public static string chickenoffer = "chickenoffer";
	public static string doublestack = "doublestack";
	public static string supplydropspack = "supplydropspack";
	public static string goldenpack = "goldenpack";
	public static string christmasoffer = "christmasoffer";
	public static string starterpack = "starterpack";

	private static string kProductNameAppleSubscription =  "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription =  "com.unity3d.subscription.original";

	//ADS
	private string gameId = "YOUR_UNITY_ADS_GAME_ID";
	/// <summary>
	/// Passed to Advertisement.Initialize in Start.
	/// </summary>
	private bool testMode = false;

    /// <summary>
    /// Coins and gems share this one placement, so the reward kind is carried only by rewardType.
    /// </summary>
    private string myPlacementId = "rewardedVideo";

    /// <summary>
    /// Holds the reward kind of the most recent Show call and is read when an ad finishes.
    /// </summary>
    private RewardType rewardType;
    public enum RewardType { Gems, Coins}

    /// <summary>
    /// Nothing is granted here. The reward comes only from OnUnityAdsDidFinish when the ad
    /// finishes.
    /// </summary>
    public void ShowRewardedVideoCoins()
    {
        rewardType = RewardType.Coins;
        Advertisement.Show(myPlacementId);
    }
    public void ShowRewardedVideoGems()
    {
        rewardType = RewardType.Gems;
        Advertisement.Show(myPlacementId);
    }

    public void OnUnityAdsReady(string placementId)
    {
    }

    /// <summary>
    /// A Finished ad grants 200 coins or 30 gems and saves that balance at once. A Skipped ad gives
    /// nothing and logs nothing, and a Failed ad only logs a warning.
    /// </summary>
    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        if (showResult == ShowResult.Finished)
        {
            if(rewardType == RewardType.Coins)
            {
                MoneyManager.AddMoney(200);
                MoneyManager.SaveMoney();
                All.soundsManager.PlayEffect("coin");
            }
            if(rewardType == RewardType.Gems)
            {
                MoneyManager.AddCustomMoney("Gems", 30);
                MoneyManager.SaveCustomMoney("Gems");
                All.soundsManager.PlayEffect("coin");
            }
        }
        else if (showResult == ShowResult.Failed)
        {
            Debug.LogWarning("The ad did not finish due to an error.");
        }
    }

    public void OnUnityAdsDidError(string message)
    {
    }

    public void OnUnityAdsDidStart(string placementId)
    {
    }

	/// <summary>
	/// A second instance skips purchasing setup because the static controller is already set. If an
	/// earlier initialization failed, the controller stays null and the next Start tries again.
	/// </summary>
	void Start ()
	{
		if(m_StoreController == null) InitializePurchasing();

		if(AdvancedPrefs.GetBool("StarterPack"))
		{
			starterPackText.transform.parent.gameObject.SetActive(false);
		}

		//ADS
        Advertisement.AddListener(this);
        Advertisement.Initialize(gameId, testMode);
	}

	void OnDestroy()
	{
        // Unregistering keeps the ads system from calling back into a destroyed component.
        Advertisement.RemoveListener(this);
	}

	/// <summary>
	/// Registers every product id, marking chickenoffer, christmasoffer and starterpack as
	/// non-consumable and the rest as consumable. Initialization runs asynchronously and reports
	/// back through OnInitialized or OnInitializeFailed.
	/// </summary>
	public void InitializePurchasing() 
	{
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(gemsstack, ProductType.Consumable);
        builder.AddProduct(gemsbag, ProductType.Consumable);
        builder.AddProduct(gemschest, ProductType.Consumable);
        builder.AddProduct(gemsmountain, ProductType.Consumable);
        builder.AddProduct(gemssafe, ProductType.Consumable);
        builder.AddProduct(chickenoffer, ProductType.NonConsumable);
        builder.AddProduct(doublestack, ProductType.Consumable);
        builder.AddProduct(supplydropspack, ProductType.Consumable);
        builder.AddProduct(goldenpack, ProductType.Consumable);
        builder.AddProduct(christmasoffer, ProductType.NonConsumable);
        builder.AddProduct(starterpack, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
    {
        // Both references are assigned together in OnInitialized, so either null means the store
        // is not ready yet.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Each Buy* handler forwards one fixed product id to BuyProductID.
    /// </summary>
    public void BuyGemsStack()
    {
        BuyProductID(gemsstack);
    }
    public void BuyGemsBag()
    {
        BuyProductID(gemsbag);
    }
    public void BuyGemsChest()
    {
        BuyProductID(gemschest);
    }
    public void BuyGemsMountain()
    {
        BuyProductID(gemsmountain);
    }
    public void BuyGemsSafe()
    {
        BuyProductID(gemssafe);
    }
    public void BuyChickenOffer()
	{
		BuyProductID(chickenoffer);
	}
	public void BuyDoubleStackOffer()
	{
		BuyProductID(doublestack);
	}
	public void BuySupplyDropsOffer()
	{
		BuyProductID(supplydropspack);
	}
	public void BuyGoldenOffer()
	{
		BuyProductID(goldenpack);
	}
	public void BuyChristmasOffer()
	{
		BuyProductID(christmasoffer);
	}
	public void BuyStarterPack()
	{
		BuyProductID(starterpack);
	}

    /// <summary>
    /// Logs and returns when the store is not ready, or when the id is unknown or unavailable.
    /// Otherwise InitiatePurchase starts an asynchronous purchase that ends in ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
			Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Explicit restore runs only on iPhone and macOS players. Restored transactions come back
        // through ProcessPurchase, so the grants there run again for them.
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

	// This is called when Unity IAP has initialized, register the stores.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Register the Purchasing system
        m_StoreController = controller;

        // Register the store-specific systems
        m_StoreExtensionProvider = extensions;

		// WithID is expected to find every registered id here. localizedPrice is a decimal
		// formatted with the current culture, so a label shows a bare number such as 0.99 with no
		// currency symbol.
		gemsStackText.text = m_StoreController.products.WithID(gemsstack).metadata.localizedPrice.ToString();
		gemsBagText.text = m_StoreController.products.WithID(gemsbag).metadata.localizedPrice.ToString();
		gemsChestText.text = m_StoreController.products.WithID(gemschest).metadata.localizedPrice.ToString();
		gemsMountainText.text = m_StoreController.products.WithID(gemsmountain).metadata.localizedPrice.ToString();
		gemsSafeText.text = m_StoreController.products.WithID(gemssafe).metadata.localizedPrice.ToString();
		chickenOfferText.text = m_StoreController.products.WithID(chickenoffer).metadata.localizedPrice.ToString();
		doubleStackText.text = m_StoreController.products.WithID(doublestack).metadata.localizedPrice.ToString();
		supplyDropsPackText.text = m_StoreController.products.WithID(supplydropspack).metadata.localizedPrice.ToString();
		goldenPackText.text = m_StoreController.products.WithID(goldenpack).metadata.localizedPrice.ToString();
		christmasOfferText.text = m_StoreController.products.WithID(christmasoffer).metadata.localizedPrice.ToString();
		starterPackText.text = m_StoreController.products.WithID(starterpack).metadata.localizedPrice.ToString();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

	/// <summary>
	/// Compares the purchased id against each known id in turn and grants the matching content,
	/// then returns Complete for every id, unrecognized ones included, so the store finishes the
	/// transaction at once.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
	{
		if (String.Equals(args.purchasedProduct.definition.id, gemsstack, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			// Each grant is saved right after it is added so the new gem total persists even if
			// the app closes.
			MoneyManager.AddCustomMoney("Gems", 200);
			MoneyManager.SaveCustomMoney("Gems");

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, gemsbag, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 800);
			MoneyManager.SaveCustomMoney("Gems");

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, gemschest, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 2000);
			MoneyManager.SaveCustomMoney("Gems");

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, gemsmountain, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 7500);
			MoneyManager.SaveCustomMoney("Gems");

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, gemssafe, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 20000);
			MoneyManager.SaveCustomMoney("Gems");

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, chickenoffer, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			// UnlockChickenSpecialOffer sets SpecialOfferChicken, so a second delivery, such as a
			// restore, still shows the completed canvas but grants no more gems.
			if(PlayerPrefs.GetInt("SpecialOfferChicken") == 0)
			{
				MoneyManager.AddCustomMoney("Gems", 800);
				MoneyManager.SaveCustomMoney("Gems");

				UnlockChickenSpecialOffer();
			}

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, doublestack, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 400);
			MoneyManager.SaveCustomMoney("Gems");

			PlayerPrefs.SetInt("DoubleStackOffer", 1);

			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, supplydropspack, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			// Adds two gold drops and one builder drop. A SupplyDropPlatformIdentifier and a
			// FloatingText must exist in the scene.
			SupplyDropPlatformIdentifier sdpi = FindObjectOfType<SupplyDropPlatformIdentifier>();
			sdpi.BuySupplyDrops("Gold Supply Drop", true);
			sdpi.BuySupplyDrops("Gold Supply Drop", true);
			sdpi.BuySupplyDrops("Builder Supply Drop", true);
			FindObjectOfType<FloatingText>().Create("Thank you for your purchase! Supply Drops added");

			PlayerPrefs.SetInt("SupplyDropsOffer", 1);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, goldenpack, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 4000);
			MoneyManager.SaveCustomMoney("Gems");

			SupplyDropPlatformIdentifier sdpi = FindObjectOfType<SupplyDropPlatformIdentifier>();
			// The golden pack grants 4000 gems plus ten gold supply drops.
			for(int i = 0; i < 10; i++)
			{
				sdpi.BuySupplyDrops("Gold Supply Drop", true);
			}

			PlayerPrefs.SetInt("GoldenPackOffer", 1);
			completedCanvas.SetActive(true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, christmasoffer, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			MoneyManager.AddCustomMoney("Gems", 800);
			MoneyManager.SaveCustomMoney("Gems");

			// Needs a BuilderDragonsManager and a ChristmasManager in the scene. The
			// ChristmasOffer pref records ownership.
			FindObjectOfType<BuilderDragonsManager>().SetBuilderDragon(7);

			FindObjectOfType<ChristmasManager>().offerButton.SetActive(false);

			completedCanvas.SetActive(true);

			AdvancedPrefs.SetBool("ChristmasOffer", true);
        }
		else if (String.Equals(args.purchasedProduct.definition.id, starterpack, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			// Grants 200 gems and 20000 coins. The StarterPack pref hides the offer on later
			// Starts, and the panel is also hidden right away here.
			MoneyManager.AddCustomMoney("Gems", 200);
			MoneyManager.SaveCustomMoney("Gems");
			MoneyManager.AddMoney(20000);
			MoneyManager.SaveMoney();

			AdvancedPrefs.SetBool("StarterPack", true);

			completedCanvas.SetActive(true);

			starterPackText.transform.parent.gameObject.SetActive(false);
        }
		else
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

        return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) 
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

	/// <summary>
	/// Scans every level's unlocks and marks any named "Chicken Habitat" or "Chicken Dragon" as
	/// unlocked. It saves "true" under that name, which LevelsManager.Start reads back for special
	/// unlocks. SpecialOfferChicken is set only when at least one name matches.
	/// </summary>
	public void UnlockChickenSpecialOffer()
	{
		foreach(Level l in levelsManager.allLevels)
		{
			foreach(Unlock u in l.whatToUnlock)
			{
				if(u.name == "Chicken Habitat" || u.name == "Chicken Dragon")
				{
					u.unlocked = true;
					PlayerPrefs.SetString(u.name, "true");
					PlayerPrefs.SetInt("SpecialOfferChicken", 1);
				}
			}
		}
	}
}
