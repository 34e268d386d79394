/*
 * Lists owned dragons that are not breeding as sell buttons and runs a daily pair of special
 * requests kept in PlayerPrefs. AddDragons rebuilds the buttons, then SetRequests either draws two
 * new requested types once a day has passed or reloads the stored pair, and ChangeRequestsUI shows
 * them. A button leads to SellDragon, which points the confirm button at ConfirmSell for coins or
 * ConfirmGiving to fill a request; both take the dragon out of its habitat or park and out of
 * AllDragons, then rebuild the list. OpenGift pays a random reward and closes requests until the
 * day ends.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class DragonSelling : MonoBehaviour
{
    public Transform dragonScrollList;
    public AllDragons allDragons;
    public DragonsPlacement dragonPlacement;
    public FloatingText floatingText;
    public SoundsManager soundsManager;
    public GameObject confirmCanvas;
    public GameObject rewardCanvas;

    public GameObject shopButton;
    /// <summary>
    /// Set from outside; when present, a sale or gift disables it and hides its first two children.
    /// </summary>
    [HideInInspector]
    public Button habitatButton;

    public Transform dragonsContent;
    public GameObject textPrefab;

    public GameObject sellingDragonPrefab;

    /// <summary>
    /// Every caller of ChangeRequestsUI fills this with two entries first, except OpenGift, which
    /// sets GiftOpened so that method returns before reading them.
    /// </summary>
    private List<Dragon> requests = new List<Dragon>();
    /// <summary>
    /// Set by ConfirmGiving so the completed panel's fade trigger fires once, on the rebuild right
    /// after a gift.
    /// </summary>
    private bool isFirstCompleted;

    public void AddDragons()
    {
        // Old buttons are destroyed first so each rebuild starts from an empty list.
        foreach (Transform child in dragonsContent)
        {
            Destroy(child.gameObject);
        }

        foreach (Dragon availableDragon in dragonPlacement.allDragonsType)
        {
            // A button is made for each pair of a type and an owned, non-breeding dragon whose
            // names match.
            foreach (AllDragon dragon in allDragons.allDragons)
            {
                if (dragon.isBreeding == false)
                {
                    if (dragon.dragonName == availableDragon.name)
                    {                      
                        //Prefab Istanziation
                        GameObject newInstance = Instantiate(sellingDragonPrefab, dragonsContent);

                        //Image Change
                        newInstance.transform.Find("Image").GetComponent<Image>().sprite = availableDragon.icon;
                        // The second image shows the icon of the building the dragon sits in, read
                        // from its parent's IsABuilding.
                        newInstance.transform.Find("Original").GetComponent<Image>().sprite = dragon.dragonGameobject.transform.parent.GetComponent<IsABuilding>().icon;

                        //Event
                        newInstance.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            // Each foreach iteration has its own dragon variable, so every button
                            // sells the dragon it was built for.
                            SellDragon(dragon);
                        });
                    }
                }
                
            }
        }

        // Requests are refreshed on every rebuild, which also redraws the request panel.
        SetRequests();
    }
    private void SetRequests()
    {
        // With no saved time this stays at ten days, far above one minute, so only an empty
        // FirstRequest can start new requests.
        TimeSpan lastRequestTime = TimeSpan.FromDays(10f);
        if(PlayerPrefs.GetString("LastRequest") != "")
        {
            // Time left in the current request day. Example: saved 23 h 30 m ago gives 30 m, so
            // the stored pair is kept; saved 25 h ago gives −1 h, below one minute, so new
            // requests are drawn.
            lastRequestTime = TimeSpan.FromDays(1f) - (DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString("LastRequest")));
        }
        
        requests = new List<Dragon>();
        if(PlayerPrefs.GetString("FirstRequest") == "" || lastRequestTime.TotalMinutes < 1)
        {
            List<Dragon> listToIndicate = new List<Dragon>();
            foreach (var dragon in dragonPlacement.allDragonsType)
            {
                // Only types with a nonzero unlock level at or below the player's level can be
                // requested.
                if(dragon.unlocksAtLevel != 0 && dragon.unlocksAtLevel <= FindObjectOfType<LevelsManager>().level)
                {
                    listToIndicate.Add(dragon);
                }
            }

            Dragon firstRequest = listToIndicate[UnityEngine.Random.Range(0, listToIndicate.Count)];
            requests.Add(firstRequest);
            // The first pick is taken out of the candidates before the second draw so the same
            // entry is not drawn twice.
            listToIndicate.Remove(firstRequest);
            Dragon secondRequest = listToIndicate[UnityEngine.Random.Range(0, listToIndicate.Count)];
            requests.Add(secondRequest);

            // Requests are saved by identificationName and reloaded by matching that field;
            // progress keys use the display name plus " Request" and are reset to 0 here.
            PlayerPrefs.SetString("FirstRequest", requests[0].identificationName);
            PlayerPrefs.SetString("SecondRequest", requests[1].identificationName);
            foreach (var request in requests)
            {
                PlayerPrefs.SetInt(request.name + " Request", 0);
            }
            // Stamps the start of the new day and clears the gift flag so the gift can be opened
            // again.
            PlayerPrefs.SetString("LastRequest", DateTime.UtcNow.ToString());            
            PlayerPrefs.SetInt("GiftOpened", 0);
           
            ChangeRequestsUI();
        }
        else
        {
            // If no type matches a saved identificationName, its slot is added as null.
            if (PlayerPrefs.GetString("FirstRequest") != "")
            {
                Dragon firstAvailableRequest = null;
                Dragon secondAvailableRequest = null;
                foreach (var dragon in dragonPlacement.allDragonsType)
                {
                    if (dragon.identificationName == PlayerPrefs.GetString("FirstRequest"))
                    {
                        firstAvailableRequest = dragon;
                    }
                    if (dragon.identificationName == PlayerPrefs.GetString("SecondRequest"))
                    {
                        secondAvailableRequest = dragon;
                    }
                }

                requests.Add(firstAvailableRequest);
                requests.Add(secondAvailableRequest);

                ChangeRequestsUI();
            }

        }

       

        
    }
    private void ChangeRequestsUI()
    {
        // The request panels are siblings found three parents above the list content.
        Transform requestTransform = dragonsContent.parent.parent.parent.Find("Request");
        requestTransform.gameObject.SetActive(true);
        dragonsContent.parent.parent.parent.Find("NoRequest").gameObject.SetActive(false);

        TimeSpan remainingTime = TimeSpan.FromDays(1) - (DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString("LastRequest")));       
        // Shows hours and minutes left, e.g. 5 h 42 m remaining reads "5h 42m ".
        requestTransform.Find("RemainingTime").GetComponent<Text>().text = remainingTime.Hours + "h " + remainingTime.Minutes + "m ";

        // Once the gift is opened, only the come-back-later panel shows and the method returns
        // before requests are read.
        if(PlayerPrefs.GetInt("GiftOpened") == 1)
        {
            dragonsContent.parent.parent.parent.Find("RequestCompleted").gameObject.SetActive(false);
            dragonsContent.parent.parent.parent.Find("NoRequest").gameObject.SetActive(true);
            dragonsContent.parent.parent.parent.Find("Request").gameObject.SetActive(false);
            dragonsContent.parent.parent.parent.Find("NoRequest").GetChild(0).GetComponent<Text>().text = "No more special\nrequest for today\nCome back in "+ remainingTime.Hours + "h " + remainingTime.Minutes + "m ";
            return;
        }
        requestTransform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = requests[0].icon;
        requestTransform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = requests[1].icon;

        // Icon tint comes from the int stored under the type's plain name: 0 draws it black,
        // anything else white.
        if(PlayerPrefs.GetInt(requests[0].name) == 0)
        {
            requestTransform.GetChild(0).GetChild(0).GetComponent<Image>().color = Color.black;
        }
        else
        {
            requestTransform.GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;
        }
        if (PlayerPrefs.GetInt(requests[1].name) == 0)
        {
            requestTransform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.black;
        }
        else
        {
            requestTransform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.white;
        }
        
        requestTransform.GetChild(0).gameObject.SetActive(true);
        requestTransform.GetChild(1).gameObject.SetActive(true);
        // Both icons start side by side at x 20 and 110; when one request is done its icon hides
        // and the other moves to x 65, the midpoint.
        requestTransform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(20, -11);
        requestTransform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(110, -11);

        int requestsCompleted = 0;
        if (PlayerPrefs.GetInt(requests[0].name + " Request") == 1)
        {
            requestTransform.GetChild(0).gameObject.SetActive(false);
            requestTransform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(65, -11);
            requestsCompleted++;
        }
        if (PlayerPrefs.GetInt(requests[1].name + " Request") == 1)
        {
            requestTransform.GetChild(1).gameObject.SetActive(false);
            requestTransform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(65, -11);
            requestsCompleted++;
        }
        // With both done the request panel hides and the completed panel shows, its fade trigger
        // firing only on the first draw after a gift.
        if(requestsCompleted == 2)
        {
            requestTransform.gameObject.SetActive(false);
            dragonsContent.parent.parent.parent.Find("RequestCompleted").gameObject.SetActive(true);
            if (isFirstCompleted)
            {
                dragonsContent.parent.parent.parent.Find("RequestCompleted").GetComponent<Animator>().SetTrigger("fade");
                isFirstCompleted = false;
            }
            
        }
    }
    public void SellDragon(AllDragon dragon)
    {
        // Refreshing first makes sure the request check below uses the current day's pair.
        SetRequests();
        confirmCanvas.SetActive(true);
        string dragonName = dragon.dragonName;
        // Names of 18 or more characters are cut to 16 plus "...", so a 20-character name shows as
        // 19 characters.
        if (dragonName.Length >= 18)
        {
            dragonName = dragon.dragonName.Substring(0, 16) + "...";
        }
        // Sold for coins unless the name matches a request not yet filled; once that request's key
        // is 1 the dragon is sellable again.
        if ((requests[0].name != dragon.dragonName && requests[1].name != dragon.dragonName) || PlayerPrefs.GetInt(dragon.dragonName + " Request") == 1)
        {
            int dragonValue = dragon.habitatDragon.sellValue;
            confirmCanvas.transform.Find("Text").GetComponent<Text>().text = "Confirm selling\n" + dragonName + " for " + dragonValue + "?";


            // Old listeners are removed so one confirm click runs only the latest action.
            confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.RemoveAllListeners();
            confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(delegate { ConfirmSell(dragon); });
        }
        else
        {
            confirmCanvas.transform.Find("Text").GetComponent<Text>().text = "Confirm giving\n" + dragonName + " as\na special request?";

            confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.RemoveAllListeners();
            confirmCanvas.transform.Find("ConfirmButton").GetComponent<Button>().onClick.AddListener(delegate { ConfirmGiving(dragon); });
        }
    }
    public void ConfirmSell(AllDragon dragon)
    {
        confirmCanvas.GetComponent<CanvasAnimator>().Close();
        soundsManager.PlayEffect("coin");
        if(habitatButton != null)
        {
            habitatButton.interactable = false;
            habitatButton.transform.GetChild(0).gameObject.SetActive(false);
            habitatButton.transform.GetChild(1).gameObject.SetActive(false);
        }

        // Money is saved right after adding so the sale persists.
        Money.MoneyManager.AddMoney(dragon.habitatDragon.sellValue);
        Money.MoneyManager.SaveMoney();

        string eventName = "dragonSold";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Dragon: ", dragon.dragonName);
        Analytics.CustomEvent(eventName, parameters);

        // A parent without HabitatIdentifier is taken to be a park; removing the record and
        // lowering the count by one frees its spawn slot for PlaceDragon.
        if(dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>() != null)
        {
            HabitatIdentifier habitatToRemove = dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>();
            habitatToRemove.allDragons.Remove(dragon.habitatDragon);
            habitatToRemove.space -= 1;
        }
        else
        {
            ParkIdentifier parkToRemove = dragon.dragonGameobject.transform.parent.GetComponent<ParkIdentifier>();
            parkToRemove.allDragons.Remove(dragon.habitatDragon);
            parkToRemove.space -= 1;
        }   

        PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_AN_INVESTOR");
        PlayGamesManager.IncrementAchievement("ACHIEVEMENT_ID_SERIAL_ENTREPRENEUR");

        Destroy(dragon.dragonGameobject);

        // Removing the record before AddDragons keeps the sold dragon off the rebuilt list.
        allDragons.allDragons.Remove(dragon);

        AddDragons();
    }
    public void ConfirmGiving(AllDragon dragon)
    {
        confirmCanvas.GetComponent<CanvasAnimator>().Close();

        soundsManager.PlayEffect("trading");
        if (habitatButton != null)
        {
            habitatButton.interactable = false;
            habitatButton.transform.GetChild(0).gameObject.SetActive(false);
            habitatButton.transform.GetChild(1).gameObject.SetActive(false);
        }

        // Marks this type's request as filled; ChangeRequestsUI then hides its icon.
        PlayerPrefs.SetInt(dragon.dragonName + " Request", 1);

        string eventName = "dragonTrade";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Dragon: ", dragon.dragonName);
        Analytics.CustomEvent(eventName, parameters);
        if (dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>() != null)
        {
            HabitatIdentifier habitatToRemove = dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>();
            habitatToRemove.allDragons.Remove(dragon.habitatDragon);
            habitatToRemove.space -= 1;
        }
        else
        {
            ParkIdentifier parkToRemove = dragon.dragonGameobject.transform.parent.GetComponent<ParkIdentifier>();
            parkToRemove.allDragons.Remove(dragon.habitatDragon);
            parkToRemove.space -= 1;
        }

        Destroy(dragon.dragonGameobject);

        allDragons.allDragons.Remove(dragon);
        // Set before the rebuild so that, if this gift completes both requests, the completed
        // panel's fade fires during it.
        isFirstCompleted = true;
        AddDragons();

    }

    public void OpenGift()
    {
        // Saved before ChangeRequestsUI runs, so it shows the closed panel and returns before
        // reading the emptied request list.
        PlayerPrefs.SetInt("GiftOpened", 1);
        requests = new List<Dragon>();
        // Integer Random.Range excludes the upper bound, so this is 0 or 1: coins or gems, equally
        // likely.
        int prize = UnityEngine.Random.Range(0, 2);
        if(prize == 0)
        {
            rewardCanvas.transform.GetChild(0).gameObject.SetActive(true);
            // Coins are 1 to 12 thousand times the level, e.g. a roll of 5 at level 3 gives 15000.
            int reward = UnityEngine.Random.Range(1, 13) * 1000 * FindObjectOfType<LevelsManager>().level;
            rewardCanvas.transform.GetChild(0).Find("Description").GetComponent<Text>().text = "You found\n" + reward + " coins!";
            Money.MoneyManager.AddMoney(reward);
            Money.MoneyManager.SaveMoney();
        }
        else
        {
            rewardCanvas.transform.GetChild(1).gameObject.SetActive(true);
            // Gems are 1 to 8 times the level, e.g. a roll of 4 at level 3 gives 12.
            int reward = UnityEngine.Random.Range(1, 9) * FindObjectOfType<LevelsManager>().level;
            rewardCanvas.transform.GetChild(1).Find("Description").GetComponent<Text>().text = "You found\n" + reward + " gems!";
            Money.MoneyManager.AddCustomMoney("Gems", reward);
            Money.MoneyManager.SaveCustomMoney("Gems");
        }

        ChangeRequestsUI();
    }
}
