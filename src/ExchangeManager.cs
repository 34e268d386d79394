/*
 * Handles gem-to-coin trades in two steps. ExecuteExchange looks up the named Exchange entry,
 * checks the gem balance, stores its cost and earning in private fields and shows a confirmation
 * prompt. ConfirmExchange later applies exactly those stored amounts, saves both currencies and
 * logs an analytics event. The remaining methods position and re-anchor the resources panel.
 */
using System.Collections.Generic;
using Money;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

[System.Serializable]
public class Exchange{
    public string identificationName;
    public int costInGems, earningInCoins;
}

public class ExchangeManager : MonoBehaviour
{
    public List<Exchange> allExchanges = new List<Exchange>();
    public GameObject confirmExchangeCanvas;
    public RectTransform resourcesCanvas;
    public FloatingText floatingText;
    public SoundsManager soundsManager;
    /// <summary>
    /// Set only by ExecuteExchange and read by ConfirmExchange, so a confirmation applies the last
    /// entry that passed the gem check.
    /// </summary>
    private int cost, earning;  
    public void ExecuteExchange(string identificationName){
        // The loop does not stop at a match, so with duplicate names the last affordable entry
        // wins. An unknown name does nothing.
        foreach (Exchange exchange in allExchanges){
            if(exchange.identificationName == identificationName){
                if(MoneyManager.HasCustomMoney("Gems", exchange.costInGems)){
                    cost = exchange.costInGems;
                    earning = exchange.earningInCoins;
                    confirmExchangeCanvas.SetActive(true);
                    confirmExchangeCanvas.transform.Find("Title").GetComponent<Text>().text = "Confirm exchanging\n" + cost + " gems for " + earning + " coins?";
                }
                else{
                    floatingText.Create("Not enough gems");
                }
            }
        }
    }
    public void ConfirmExchange(){
        // Spends the stored cost without checking the balance again; it relies on the check made
        // when the prompt was opened.
        MoneyManager.RemoveCustomMoney("Gems", cost);
        MoneyManager.AddMoney(earning);
        MoneyManager.SaveCustomMoney("Gems");
        MoneyManager.SaveMoney();
        string eventName = "exchangeDone";
        IDictionary<string, object> analyticsParameters = new Dictionary<string, object>(){
            {"Gems: ", cost}, {"Money:", earning}
        };
        Analytics.CustomEvent(eventName, analyticsParameters);
        soundsManager.PlayEffect("coin");
    }
    public void SetCanvasPosition(int xPosition){
        // Only the exact value -993 is adjusted, and only while StarterPack is false: -993 becomes
        // -1143.
        if(xPosition == -993 && !VelvilorEngine.Prefs.AdvancedPrefs.GetBool("StarterPack")){
            xPosition -= 150;
        }
        resourcesCanvas.GetComponent<RectTransform>().localPosition = new Vector2(xPosition, resourcesCanvas.GetComponent<RectTransform>().localPosition.y);
    }
    private void Update() {
        // Runs every frame; while the panel's grandparent is hidden, the pivot's x is held at 0.
        if(!resourcesCanvas.parent.parent.gameObject.activeSelf){
            resourcesCanvas.pivot = new Vector2(0, resourcesCanvas.pivot.y);
        }        
    }
}
