/*
 * Runs the battle points shop. OpenConfirm finds an item by its display name and wires the confirm
 * button to BuyItem, which checks and deducts battle points in PlayerPrefs and applies that item's
 * reward. SetPermanent greys out the buttons of permanent items already owned, both at start and
 * after a permanent item is bought. The item name without spaces serves as both the PlayerPrefs
 * key and the button name prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop entry edited in the inspector; its name must match a case in BuyItem and, without spaces, a
/// button in the item list.
/// </summary>
[System.Serializable]
public class BattleItem
{
    public string name;
    public int cost;
    public bool permanent;
}

public class BattleShopManager : MonoBehaviour
{
    public List<BattleItem> allBattleItems = new List<BattleItem>();
    public GameObject battleShopCanvas;
    public GameObject confirmCanvas;

    void Start()
    {
        SetPermanent();
    }

    public void SetPermanent()
    {
        foreach (BattleItem item in allBattleItems)
        {
            if (item.permanent)
            {
                // For "Fire Hall" this reads FireHall, which BuyItem sets to 1; the Chicken Dragon
                // also counts as owned once the SpecialOfferChicken flag is 1.
                if (PlayerPrefs.GetInt(item.name.Replace(" ", "")) == 1 || (item.name == "Chicken Dragon" && PlayerPrefs.GetInt("SpecialOfferChicken") == 1))
                {
                    // Expects a child named like FireHallButton under ItemList's first child; if
                    // it is absent, Find returns null and reading gameObject throws.
                    var obj = battleShopCanvas.transform.Find("ItemList").GetChild(0).Find(item.name.Replace(" ", "") + "Button").gameObject;
                    obj.GetComponent<Button>().interactable = false;
                    obj.transform.Find("Info").GetComponent<Button>().interactable = false;
                    obj.transform.Find("Text").GetComponent<Text>().color = new Color32(204, 204, 204, 255);
                }
            }
        }
    }
    
    public void OpenConfirm (string item)
    {
        foreach (BattleItem battleItem in allBattleItems)
        {
            if (item == battleItem.name)
            {
                confirmCanvas.SetActive(true);
                confirmCanvas.transform.Find("Text").GetComponent<Text>().text = "Confirm buying\n" + item + " for " + battleItem.cost + "?";
                // Clearing old listeners first keeps earlier confirm actions from stacking, so one
                // click buys only the most recently opened item.
                confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.RemoveAllListeners();
                confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
                confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(() => BuyItem(battleItem));
            }
        }
    }

    public void BuyItem (BattleItem item)
    {
        // Every item must be affordable; if not, only a floating message appears and nothing
        // changes.
        if (PlayerPrefs.GetInt("BattlePoints") >= item.cost)
        {
            // The Battle Statue passes the cost check, but its points are not deducted in this
            // method; its case only starts building placement.
            if (item.name != "Battle Statue")
                PlayerPrefs.SetInt("BattlePoints", PlayerPrefs.GetInt("BattlePoints") - item.cost);

            // A name with no matching case is still charged but gets no reward.
            switch (item.name)
            {
                case "Coins":
                    Money.MoneyManager.AddMoney(3000);
                    Money.MoneyManager.SaveMoney();
                    All.soundsManager.PlayEffect("coin");
                    break;

                case "Gems":
                    Money.MoneyManager.AddCustomMoney("Gems", 20);
                    Money.MoneyManager.SaveCustomMoney("Gems");
                    All.soundsManager.PlayEffect("coin");
                    break;

                case "Dragons Book":
                    PlayerPrefs.SetInt("DragonsBook", PlayerPrefs.GetInt("DragonsBook") + 1);
                    All.soundsManager.PlayEffect("book");
                    break;

                case "Battle Standard":
                    PlayerPrefs.SetInt("BattleStandard", PlayerPrefs.GetInt("BattleStandard") + 1);
                    break;

                case "Chicken Dragon":
                    FindObjectOfType<InAppPurchaseManager>().UnlockChickenSpecialOffer();
                    // Re-running SetPermanent greys out the newly owned item's button at once.
                    SetPermanent();
                    break;

                case "Battle Statue":
                    battleShopCanvas.SetActive(false);
                    All.buildingPlacement.InstantiateBuilding("BattleStatue");
                    break;

                case "Fire Hall":
                    PlayerPrefs.SetInt("FireHall", 1);
                    // Both the space-less key, which SetPermanent reads, and the spaced key are
                    // set to 1.
                    PlayerPrefs.SetInt("Fire Hall", 1);
                    SetPermanent();
                    battleShopCanvas.SetActive(false);
                    // Needs an object tagged Hall with a FireHallController and a sibling named
                    // Fireworks holding a ParticleSystem.
                    GameObject.FindGameObjectWithTag("Hall").GetComponent<FireHallController>().ChangeHall();
                    GameObject.FindGameObjectWithTag("Hall").transform.parent.Find("Fireworks").GetComponent<ParticleSystem>().Play();
                    All.soundsManager.PlayEffect("firework");
                    break;
            }
        }
        else
        {
            FindObjectOfType<FloatingText>().Create("Not enough battle points");
        }
    }
}
