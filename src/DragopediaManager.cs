/*
 * Builds the Dragopedia screens from dragonsPlacement.allDragonsType and treats a dragon as
 * unlocked when the PlayerPrefs int under its display name is 1. SetTotalUnlockedDragons fills
 * per-category counters and the title total. SetDragopediaDragonsButtons rebuilds the scrolling
 * list for one category, and OpenDragonInformationMenu spawns a detail panel by filling
 * placeholders in a text template. UnlockDragon writes the unlock flag that all of these read and
 * grants an achievement once every dragon is unlocked. Categories come from habitat names, with a
 * special group for three rare habitats and four named dragons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DragopediaManager : MonoBehaviour
{
    public GameObject canvas, informationCanvas, breedingCave;
    public Transform content;
    public GameObject[] types;
    public Text title;
    public GameObject dragopediaDragonPrefab, dragonInformationPrefab;
    public DragonsPlacement dragonsPlacement;
    public void SetTotalUnlockedDragons(){
        foreach (GameObject type in types){
            // Category objects are named like "FireType"; stripping "Type" leaves the text that is
            // searched for inside habitat names.
            string typeName = type.name.Replace("Type", "");
            int totalDragons = 0;
            int unlockedDragons = 0;
            foreach (Dragon dragon in dragonsPlacement.allDragonsType){

                bool isOfType = false;
                // Ordinary categories match by substring, so a dragon with habitats in two
                // categories is counted in both, and the four named dragons are never counted
                // here. The Legendary group takes dragons whose first habitat is Rainbow, Moon or
                // Sun, plus those four. Every dragon needs at least one habitat, since index 0 is
                // read.
                if(typeName != "Legendary"){
                    if(dragon.identificationName != "BananaDragon" && dragon.identificationName != "GoldenDragon" && dragon.identificationName != "SantaDragon" && dragon.identificationName != "PhotonicDragon"){
                        foreach (string habitat in dragon.movingHabitats){
                            if(habitat.Contains(typeName)){
                                isOfType = true;
                                break;
                            }
                        }
                    }
                }
                else{
                    if(dragon.movingHabitats[0] == "RainbowHabitat" || dragon.movingHabitats[0] == "MoonHabitat" || dragon.movingHabitats[0] == "SunHabitat" ||dragon.identificationName == "BananaDragon" || dragon.identificationName == "GoldenDragon" || dragon.identificationName == "SantaDragon" || dragon.identificationName == "PhotonicDragon"){
                        isOfType = true;
                    }
                }

                if(isOfType){
                    totalDragons++;
                    if(PlayerPrefs.GetInt(dragon.name) == 1){
                        unlockedDragons++;
                    }
                }
            }
            // Shown as unlocked/total, e.g. "3/12".
            type.transform.Find("Count").GetComponent<Text>().text = unlockedDragons + "/" + totalDragons;
        }
        // The title total counts each dragon once, so it can be smaller than the sum of the
        // category totals.
        int totalDragonsCount = 0;
        int unlockedDragonsCount = 0;
        foreach (Dragon dragon in dragonsPlacement.allDragonsType){
            totalDragonsCount++;
            if(PlayerPrefs.GetInt(dragon.name) == 1){
                unlockedDragonsCount++;
            }
            
        }
        title.text = "Dragopedia <size=17>" + unlockedDragonsCount + "/" + totalDragonsCount + "</size>";
    }
    public void SetDragopediaDragonsButtons(string type){
        // Destroy takes effect at the end of the frame, so old entries are gone before the next
        // render while new ones are added now.
        foreach (Transform child in content){
            Destroy(child.gameObject);
        }
        List<Dragon> filteredItems = new List<Dragon>();
        foreach (Dragon dragon in dragonsPlacement.allDragonsType){
            bool isOfType = false;
            // Uses the same grouping as SetTotalUnlockedDragons, but here the special group is
            // selected with the key "Master" rather than "Legendary".
            if(type != "Master"){
                if(dragon.identificationName != "BananaDragon" && dragon.identificationName != "GoldenDragon" && dragon.identificationName != "SantaDragon" && dragon.identificationName != "PhotonicDragon"){
                    foreach (string habitat in dragon.movingHabitats){
                        if(habitat.Contains(type)){
                            isOfType = true;
                            break;
                        }
                    }
                }
            }
            else{
                if(dragon.movingHabitats[0] == "RainbowHabitat" || dragon.movingHabitats[0] == "MoonHabitat" || dragon.movingHabitats[0] == "SunHabitat" ||dragon.identificationName == "BananaDragon" || dragon.identificationName == "GoldenDragon" || dragon.identificationName == "SantaDragon" || dragon.identificationName == "PhotonicDragon"){
                    isOfType = true;
                }
            }

            if(isOfType){
                filteredItems.Add(dragon);
            }
        }
        // Entries appear in ascending unlocksAtLevel; OrderBy is stable, so ties keep list order.
        foreach(Dragon dragon in filteredItems.OrderBy(x => x.unlocksAtLevel).ToList()){
            GameObject dragopediaDragon = Instantiate(dragopediaDragonPrefab, content);
            dragopediaDragon.transform.name = "DragopediaDragon";
            dragopediaDragon.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;
            dragopediaDragon.transform.Find("Egg").GetComponent<Image>().sprite = dragon.eggIcon;
            // Only unlocked dragons get full-color images, a name and the details listener. Locked
            // ones keep the prefab's look and only report that they are undiscovered.
            if(PlayerPrefs.GetInt(dragon.name) == 1){
                dragopediaDragon.transform.Find("Image").GetComponent<Image>().color = Color.white;
                dragopediaDragon.transform.Find("Egg").GetComponent<Image>().color = Color.white;
                dragopediaDragon.transform.Find("Text").GetComponent<Text>().text = dragon.name;
                dragopediaDragon.GetComponent<Button>().onClick.AddListener(() => OpenDragonInformationMenu(dragon));


                // During the tutorial (FirstTime 0), tapping the Fire Dragon also advances the
                // tutorial.
                if(dragon.name == "Fire Dragon" && PlayerPrefs.GetInt("FirstTime") == 0){
                    dragopediaDragon.GetComponent<Button>().onClick.AddListener(FindObjectOfType<TutorialManager>().FirstDragopediaDragon);
                }
            }
            else{
                dragopediaDragon.GetComponent<Button>().onClick.AddListener(DragonNotDiscovered);
            }
            if(dragon.eggIcon == null){
                dragopediaDragon.transform.Find("Egg").gameObject.SetActive(false);
            }
            // Every entry, locked or not, plays the UI sound on tap.
            dragopediaDragon.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
        }
    }
    /// <summary>
    /// The prefab's Information text holds placeholders x1 to x6. They are replaced in turn with
    /// the elements or group name, coins per minute, health, damage, speed and fighting type.
    /// </summary>
    public void OpenDragonInformationMenu(Dragon dragon){
        GameObject menu =  Instantiate(dragonInformationPrefab, informationCanvas.transform);
        Text information = menu.transform.Find("Information").GetComponent<Text>();
        DragonIdentifier identifier = dragon.prefab.GetComponent<DragonIdentifier>();
        menu.transform.Find("Name").GetComponent<Text>().text = dragon.name;
        menu.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;
        // Bred dragons list their two parent element types from the breeding cave's first eggsType
        // entry with this name. Such an entry must exist, or indexing the empty list throws.
        if(!identifier.isAMasterDragon && !dragon.name.Contains("Golden") && !dragon.name.Contains("Banana") && !dragon.name.Contains("Santa")){
            string first = breedingCave.GetComponent<BreedingCaveIdentifier>().eggsType.Where(x => x.dragonName == dragon.name).Select(x => x.types[0]).ToList()[0];
            string second = breedingCave.GetComponent<BreedingCaveIdentifier>().eggsType.Where(x => x.dragonName == dragon.name).Select(x => x.types[1]).ToList()[0];;            
            string elements = first + " + " + second;
            // Keeps at most 15 characters plus "..": "Water + Electric" (16 characters) becomes
            // "Water + Electri..".
            if(elements.Length > 15){
                elements = elements.Substring(0, 15) + "..";
            }
            information.text = information.text.Replace("x1", elements);
        }
        else{
            // Master and special dragons show their identificationName without "Dragon", e.g.
            // "GoldenDragon" becomes "Golden".
            information.text = information.text.Replace("x1", dragon.identificationName.Replace("Dragon", ""));
        }
        information.text = information.text.Replace("x2", dragon.moneyPerMinute.ToString());
        information.text = information.text.Replace("x3", identifier.maxHealth.ToString());
        information.text = information.text.Replace("x4", identifier.damage.ToString());
        information.text = information.text.Replace("x5", identifier.speed.ToString());
        information.text = information.text.Replace("x6", dragon.fightingType);
        // The tutorial hook is added before the sound and destroy listeners, so it runs first.
        if(PlayerPrefs.GetInt("FirstTime") == 0){
            menu.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(FindObjectOfType<TutorialManager>().FirstDragopediaClose);
        }
        menu.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
        menu.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => DestroyMenu(menu));
    }
    public void DragonNotDiscovered(){
        FindObjectOfType<FloatingText>().Create("Dragon not discovered");
    } 
    public void DestroyMenu(GameObject menu){
        Destroy(menu);
    }
    /// <summary>
    /// Writes the unlock flag, then recounts all dragons. The achievement fires only when the
    /// number of unlocked dragons equals the list size.
    /// </summary>
    public void UnlockDragon(string name){
        PlayerPrefs.SetInt(name, 1);
        int totalCount = 0;
        foreach (Dragon dragon in dragonsPlacement.allDragonsType){
            if(PlayerPrefs.GetInt(dragon.name) == 1){
                totalCount++;
            }
        }
        if(totalCount == dragonsPlacement.allDragonsType.Count){
            PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_ALL_DRAGONS");
        }
    }
}
