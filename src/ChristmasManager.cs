/*
 * Applies a winter theme and a gift feature on any UTC day after the 3rd of December, or whenever
 * christmasBypass is set. Start recolors the island and tagged slots, swaps obstacle meshes and
 * materials for snowy ones, shows the Christmas tree island and restores gift ornaments from the
 * saved GiftNumber count. SendGift charges coins or gems, moves GiftNumber toward 5 and posts the
 * sender's name and gift type to a server. GetGift asks the server whether a gift is waiting for
 * this player and pays it out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelvilorEngine.Prefs;
using UnityEngine;

public class ChristmasManager : MonoBehaviour
{
    public bool christmasBypass;
    public Color snowColor, iceColor;
    public Transform merchantIsland;
    public Mesh bigTreeSnow, treeSnow, rockSnow, trunkSnow;
    public Material bigTreeMaterial, treeMaterial, rockMaterial, trunkMaterial;
    public GameObject christmasTreeIsland, christmasTreeCanvas, randomGiftCanvas, offerButton;

    void Start()
    {
        DateTime utcNow = DateTime.UtcNow;
        // Day <= 31 always holds in December, so the window runs from the 4th to the end of the
        // month; the bypass forces the theme on any day.
        if ((utcNow.Month == 12 && utcNow.Day > 3 && utcNow.Day <= 31) || christmasBypass){
            merchantIsland.GetComponent<MeshRenderer>().material.color = snowColor;
            foreach (GameObject slot in GameObject.FindGameObjectsWithTag("Slot")){
                // Reading .material gives the renderer its own copy, whose name carries the "
                // (Instance)" suffix. Grass slots turn snow-colored and every other slot turns
                // ice-colored.
                if(slot.GetComponent<MeshRenderer>().material.name == "Grass_1 (Instance)"){
                    slot.GetComponent<MeshRenderer>().material.color = snowColor;
                }
                else{
                    slot.GetComponent<MeshRenderer>().material.color = iceColor;
                }
            }
            foreach (GameObject obstacle in GameObject.FindGameObjectsWithTag("Obstacle")){
                if(obstacle.transform.name == "Obstacle_1"){
                    obstacle.transform.Find("BigTree").GetComponent<MeshFilter>().mesh = bigTreeSnow;
                    obstacle.transform.Find("BigTree").GetComponent<MeshRenderer>().material = bigTreeMaterial;
                }
                if(obstacle.transform.name == "Obstacle_2"){
                    obstacle.transform.Find("Rock").GetComponent<MeshFilter>().mesh = rockSnow;
                    obstacle.transform.Find("Rock").GetComponent<MeshRenderer>().material = rockMaterial;
                }
                if(obstacle.transform.name == "Obstacle_3"){
                    // Only children 1 and 2 get the snowy tree; child 0 keeps its mesh.
                    for (int i = 1; i < 3; i++){
                        obstacle.transform.GetChild(i).GetComponent<MeshFilter>().mesh = treeSnow;
                        obstacle.transform.GetChild(i).GetComponent<MeshRenderer>().material = treeMaterial;
                    }
                }
                if(obstacle.transform.name == "Obstacle_4"){
                    obstacle.transform.Find("Trunk").GetComponent<MeshFilter>().mesh = trunkSnow;
                    obstacle.transform.Find("Trunk").GetComponent<MeshRenderer>().material = trunkMaterial;
                }
            }
            christmasTreeIsland.SetActive(true);
            EnableGifts();
            // The gift check runs only for players whose FirstTime pref is 1.
            if(PlayerPrefs.GetInt("FirstTime") == 1){
                StartCoroutine(GetGift());
            }
            // Hides the offer button once the ChristmasOffer flag has been saved.
            if(AdvancedPrefs.GetBool("ChristmasOffer")){
                offerButton.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Shows one ornament per gift sent, capped at the tree's first four children: GiftNumber 3
    /// activates children 0, 1 and 2. At exactly 5 the SantaEgg appears instead, unless
    /// SantaUnlocked is already set.
    /// </summary>
    private void EnableGifts(){
        for (int i = 1; i <= AdvancedPrefs.GetInt("GiftNumber"); i++){
            if(i <= 4){
                christmasTreeIsland.transform.Find("ChristmasTree").GetChild(i - 1).gameObject.SetActive(true);
            }
        }
        if(AdvancedPrefs.GetInt("GiftNumber") == 5 && !AdvancedPrefs.GetBool("SantaUnlocked")){
            christmasTreeIsland.transform.Find("ChristmasTree").Find("SantaEgg").gameObject.SetActive(true);
        }
    }
    public void DisableEgg(){
        christmasTreeIsland.transform.Find("ChristmasTree").Find("SantaEgg").gameObject.SetActive(false); 
    }
    /// <summary>
    /// A type other than 0 or 1 skips both charges and still counts as a delivered gift.
    /// </summary>
    public void SendGift(int type){
        // 0 -> money , 1 -> gems
        if(type == 0){
            if(Money.MoneyManager.HasMoney(5000)){
                Money.MoneyManager.RemoveMoney(5000);
                Money.MoneyManager.SaveMoney();
            }
            else{
                FindObjectOfType<FloatingText>().Create("Not enough coins");
                return;
            }         
        }
        if(type == 1){
            if(Money.MoneyManager.HasCustomMoney("Gems", 10)){
                Money.MoneyManager.RemoveCustomMoney("Gems", 10); 
                Money.MoneyManager.SaveCustomMoney("Gems"); 
            }
            else{
                FindObjectOfType<FloatingText>().Create("Not enough gems");
                return;                
            }
        }

        FindObjectOfType<FloatingText>().Create("Gift delivered");
        christmasTreeCanvas.SetActive(false);
        // GiftNumber stops at 5. The fifth gift shows the SantaEgg directly instead of calling
        // EnableGifts.
        if(AdvancedPrefs.GetInt("GiftNumber") < 5){
            AdvancedPrefs.SetInt("GiftNumber", AdvancedPrefs.GetInt("GiftNumber") + 1);
            if(AdvancedPrefs.GetInt("GiftNumber") < 5){
                EnableGifts();
            }
            else{
                christmasTreeIsland.transform.Find("ChristmasTree").Find("SantaEgg").gameObject.SetActive(true);
            }
        }
        // Creating the WWW starts the POST of sender and type; the response is not read here.
        WWWForm uploadData = new WWWForm();
        uploadData.AddField("sender", DragonsUnionManager.GetUsername());
        uploadData.AddField("type", type);
        WWW www = new WWW("http://gifts.example/AddGift.php", uploadData);         
    }
    /// <summary>
    /// Posts this player's username, then waits for the reply plus 2.2 seconds. A reply of "0" pays
    /// 5000 coins and "1" pays 10 gems, matching SendGift's type codes. An empty reply or "2" does
    /// nothing, and any other text opens the gift canvas without a reward. After the canvas is
    /// shown, the same form is posted again to the removal endpoint.
    /// </summary>
    IEnumerator GetGift(){
        WWWForm uploadData = new WWWForm();
        uploadData.AddField("sender", DragonsUnionManager.GetUsername());
        WWW www = new WWW("http://gifts.example/GetGift.php", uploadData);
        yield return www;
        yield return new WaitForSeconds(2.2f);
        if(www.text != "" && www.text != null && www.text != "2"){
            randomGiftCanvas.SetActive(true);
            if(www.text == "0"){
                Money.MoneyManager.AddMoney(5000);
                Money.MoneyManager.SaveMoney();
                randomGiftCanvas.transform.Find("Coins").gameObject.SetActive(true);
            }
            if(www.text == "1"){
                Money.MoneyManager.AddCustomMoney("Gems", 10);
                Money.MoneyManager.SaveCustomMoney("Gems"); 
                randomGiftCanvas.transform.Find("Gems").gameObject.SetActive(true);
            }
            WWW www2 = new WWW("http://gifts.example/RemoveGift.php", uploadData);
        }
    }
}
