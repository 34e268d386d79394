/*
 * Drives the first-run tutorial through public step methods called from UI events; most of them do
 * nothing once the FirstTime pref is nonzero. Start shows the tutorial canvas, turns off camera
 * touch control and hides every object tagged OnTutorialDeactive. Most steps hide that tag again,
 * remember each object hidden, move a pointer to fixed local coordinates, and may change the
 * dialog text. Per-step int counters advance across repeated calls, so one handler can show
 * different guidance each time. FinishedTutorial reactivates everything and sets FirstTime to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public RectTransform pointer;
    public GameObject tutorialCanvas;
    public GameObject tutorialDialog;
    /// <summary>
    /// Steps use indices 0 through 10, so at least 11 entries are needed or ChangeDialogText
    /// throws.
    /// </summary>
    [Multiline(2)] public string[] tutorialTexts;

    /// <summary>
    /// Overwritten by each search; FindGameObjectsWithTag returns only active objects, so later
    /// searches catch only objects shown again since the last one.
    /// </summary>
    GameObject[] whatToDeactivate;

    public GameObject dragons; //Shop ids
    public GameObject habitats;
    public GameObject buildings;
    public GameObject resources;
    public GameObject shopButton;
    public Button hallCloseButton;

    public GameObject fireHabitat; //Dragon parts ids
    public GameObject waterHabitat;
    public GameObject fireDragon;
    public GameObject waterDragon;

    public GameObject farm; //Buildings ids
    public GameObject breedingCave = null;
    public GameObject breedingCaveCloseButton;
    public GameObject breedingCaveSellButton;
    public GameObject park = null;
    public GameObject hatchCloseButton;
    public GameObject dragopediaButton;
    public GameObject dragopedia;
    public GameObject battleButton;

    /// <summary>
    /// Step counters all start at 0. Each is read and advanced only by its own step method, except
    /// habitat, which FirstHabitat and FirstHabitatPlace share.
    /// </summary>
    int shop;
    int conferm;
    int speed;
    int habitat;
    int breeding;
    int building;
    int drop;
    int cave;
    int click;

    /// <summary>
    /// Public gates changed by the steps; FinishedTutorial sets all three back to true.
    /// </summary>
    public bool canOpenBreedingCave = true;
    public bool canOpenPark = true;
    public bool canOpenHall = true;
    /// <summary>
    /// Set by the placement steps: 1 for the first habitat placement, 2 for the second, 3 for the
    /// breeding cave, 4 for the park.
    /// </summary>
    public int correctSlot;
    public Transform[] buildingsSlots;
    /// <summary>
    /// Gathers every object hidden by any DeactivateWhatToDeactivate call, so FinishedTutorial can
    /// show them again. An object shown and hidden again is added twice; reactivating it twice has
    /// the same effect.
    /// </summary>
    List<GameObject> originallyWhatToDeactivate = new List<GameObject>();

    private void Start()
    {
        if (FirstTime())
        {
            tutorialCanvas.SetActive(true);
            tutorialDialog.SetActive(true);
            // Camera touch control stays off until FinishedTutorial turns it back on.
            Camera.main.GetComponent<TouchCamera>().enabled = false;

            // The hall stays closed until FirstHallUpgrade reopens it when breeding is 0.
            canOpenHall = false;

            DeactivateWhatToDeactivate();

            shopButton.SetActive(false);

            pointer.gameObject.SetActive(false);
            // Text 0 is clickable, so the player advances with DialogClick.
            ChangeDialogText(0, true);
        }
    }

    private void Update()
    {
        
    }

    bool FirstTime()
    {
        // Reads through the project's PlayerPrefs wrapper, so a value saved in Unity's own
        // PlayerPrefs still counts. The tutorial runs while this reads 0, and FinishedTutorial
        // writes 1.
        return PlayerPrefs.GetInt("FirstTime") == 0;
    }

    void DeactivateWhatToDeactivate()
    {
        whatToDeactivate = GameObject.FindGameObjectsWithTag("OnTutorialDeactive");
        foreach (GameObject toDeactivate in whatToDeactivate)
        {
            toDeactivate.SetActive(false);
            originallyWhatToDeactivate.Add(toDeactivate);
        }
    }

    //Click dialog events
    public void DialogClick()
    {
        // Does not check FirstTime. The first tap shows text 1 with the shop button and pointer.
        // The next tap, the one on text 9 shown by FirstDragopediaClose, shows text 10 and hides
        // the battle button. A third tap finishes the tutorial.
        if (click == 0)
        {
            ChangeDialogText(1, false);
            shopButton.SetActive(true);
            pointer.gameObject.SetActive(true);

            click++;
        }
        else if (click == 1)
        {
            ChangeDialogText(10, true);
            battleButton.SetActive(false);
            click++;
        }
        else if (click == 2)
        {
            FinishedTutorial();
        }
    }

    // Move the pointer
    void TranslatePointer(float rX, float rY, float rZ)
    {
        // Coordinates are local to the pointer's parent; rZ turns the pointer about the Z axis,
        // for example 90 when it points at a slot.
        pointer.localPosition = new Vector3(rX, rY, 0);
        pointer.localRotation = Quaternion.Euler(0, 0, rZ);
    }

    // Change dialog's text
    void ChangeDialogText(int id, bool clickable)
    {
        // Expects tutorialDialog's first child to hold children named Text, Back and Image; if any
        // is missing, Find returns null and the call throws.
        tutorialDialog.transform.GetChild(0).Find("Text").GetComponent<Text>().text = tutorialTexts[id];
        // clickable controls both whether Back can be pressed and whether Image is shown.
        tutorialDialog.transform.GetChild(0).Find("Back").GetComponent<Button>().interactable = clickable;
        tutorialDialog.transform.GetChild(0).Find("Image").gameObject.SetActive(clickable);
    }

    ///////////////////////////////////////////////////// Move the pointer /////////////////////////////////////////////////////

    //Shop tutorial
    public void FirstShop()
    {
        // Each call moves shop up by one until it reaches 6, and the tab shown alternates:
        // habitats, dragons, habitats, dragons, then buildings. At 6 it stays put, keeping
        // buildings visible and the pointer at 186, -54.
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            if (shop == 0)
            {
                TranslatePointer(186, -54, 0);
                shop = 1;
            }
            else if (shop == 1)
            {
                habitats.SetActive(true);
                buildings.SetActive(false);
                TranslatePointer(6, -54, 0);
                shop = 2;
            }
            else if (shop == 2)
            {
                habitats.SetActive(false);
                dragons.SetActive(true);
                TranslatePointer(-174, -54, 0);
                shop = 3;
            }

            //Extra help for buying
            else if(shop == 3)
            {
                dragons.SetActive(false);
                habitats.SetActive(true);
                TranslatePointer(6, -54, 0);
                shop = 4;
            }
            else if (shop == 4)
            {
                habitats.SetActive(false);
                dragons.SetActive(true);
                TranslatePointer(-174, -54, 0);
                shop = 5;
            }
            else if (shop == 5)
            {
                dragons.SetActive(false);
                buildings.SetActive(true);
                TranslatePointer(186, -54, 0);
                shop = 6;
            }
            else if (shop == 6)
            {
                buildings.SetActive(true);
                TranslatePointer(186, -54, 0);
            }
        }
    }

    // Buildings tutorial
    public void FirstBuildings()
    {
        if (FirstTime())
        {
            // building goes 0, 1, 2 and then stays at 2. The second call swaps the farm entry for
            // the breeding cave, and later calls swap the breeding cave for the park.
            if (building == 0)
            {
                tutorialDialog.SetActive(false);

                DeactivateWhatToDeactivate();
                TranslatePointer(-200, -127, 0);
                building++;
            }
            else if(building == 1)
            {
                tutorialDialog.SetActive(false);

                DeactivateWhatToDeactivate();

                farm.SetActive(false);
                breedingCave.SetActive(true);
                TranslatePointer(-200, -127, 0);
                building++;
            }
            else if(building == 2)
            {
                tutorialDialog.SetActive(false);

                DeactivateWhatToDeactivate();

                breedingCave.SetActive(false);
                park.SetActive(true);
                TranslatePointer(-200, -127, 0);
            }
        }
    }

    //Farm tutorial
    public void FirstFarm()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();
            TranslatePointer(25, 0, 90);
        }
    }

    //Breeding cave tutorial
    public void FirstBreedingCave()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();
            TranslatePointer(205, 6, 90);
            // The breeding cave is the third guided placement slot.
            correctSlot = 3;
        }
    }

    //Park tutorial
    public void FirstPark()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();
            TranslatePointer(167, -14, 90);
            // The park is the fourth guided placement slot.
            correctSlot = 4;
        }
    }

    //Conferm tutorial
    public void FirstConfermFarm()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            // The shop button stays hidden until FirstSpeedFarm shows it again.
            shopButton.SetActive(false);

            // conferm goes from 0 to 1 and stays there, so every call after the first points at
            // -23, -63's second position, 4, -69.
            if (conferm == 0)
            {
                TranslatePointer(-23, -63, 0);
                conferm = 1;
            }
            else if (conferm == 1)
            {
                TranslatePointer(4, -69, 0);
            }
        }
    }

    //Menu tutorial
    public void FirstMenuFarm()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();
            TranslatePointer(60, -100, 0);
        }
    }

    //Speed up tutorial
    public void FirstSpeedFarm()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            shopButton.SetActive(true);
            tutorialDialog.SetActive(true);
            // Text 2 is the default; the speed checks below may replace it or hide the dialog.
            ChangeDialogText(2, false);

            // Worked sequence: speed 0 shows text 2, speed 1 text 3, and speed 2 hides the dialog.
            // Calls at 3 and 4 also hide the shop button and move the pointer. speed has no upper
            // bound, so from 5 on each call shows text 2 again.
            if(speed == 1)
            {
                ChangeDialogText(3, false);
            }
            else if (speed == 2)
            {
                tutorialDialog.SetActive(false);
            }

            // Default pointer position; the speed 3 and 4 branches below overwrite it.
            TranslatePointer(193, -88, -117);

            if (speed == 3)
            {
                shopButton.SetActive(false);
                tutorialDialog.SetActive(false);
                TranslatePointer(205, 6, 90);
            }
            if(speed == 4)
            {
                shopButton.SetActive(false);
                tutorialDialog.SetActive(false);
                TranslatePointer(205, 6, 90);

                // At speed 4 the park closes and the breeding cave opens for the next steps.
                canOpenPark = false;
                canOpenBreedingCave = true;
            }
            speed++;
        }
    }

    // Habitats tutorial
    public void FirstHabitat()
    {
        // habitat is advanced past 1 only by FirstHabitatPlace. When habitat is 2 or 3, buying
        // shows the water habitat; at 4 it swaps the fire dragon for the water dragon; at 1 or
        // from 5 on, nothing happens.
        if (FirstTime())
        {
            //First habitat to buy
            if (habitat == 0)
            {
                tutorialDialog.SetActive(false);

                DeactivateWhatToDeactivate();
                TranslatePointer(-200, -127, 0);
                habitat++;
            }
            //Second habitat to buy
            else if (habitat == 2 || habitat == 3)
            {
                tutorialDialog.SetActive(false);

                DeactivateWhatToDeactivate();
                fireHabitat.SetActive(false);
                waterHabitat.SetActive(true);
                TranslatePointer(-200, -127, 0);
            }
            //Third habitat to buy
            else if (habitat == 4)
            {
                tutorialDialog.SetActive(false);

                DeactivateWhatToDeactivate();
                fireDragon.SetActive(false);
                waterDragon.SetActive(true);
                TranslatePointer(-200, -127, 0);
            }
        }
    }

    //Habitat place tutorial
    public void FirstHabitatPlace()
    {
        if (FirstTime())
        {
            //First habitat to place
            if (habitat == 1 || habitat == 2)
            {
                DeactivateWhatToDeactivate();
                TranslatePointer(40, -15, 90);

                habitat++;

                correctSlot = 1;
            }
            //Second habitat to place
            else if (habitat == 3 || habitat == 4)
            {
                DeactivateWhatToDeactivate();
                TranslatePointer(96, -11, 90);
                habitat++;

                correctSlot = 2;
            }
        }
    }

    //Dragon Limit tutorial
    public void FirstDragonsLimit()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();
            TranslatePointer(-193, -88, 117);
        }
    }

    //Hall upgrade tutorial
    public void FirstHallUpgrade()
    {
        if (FirstTime())
        {
            // Only the first call reopens the hall; HallUpgraded closes it again.
            if (breeding == 0)
            {
                canOpenHall = true;
            }

            if (breeding == 0 || breeding == 1)
            {
                DeactivateWhatToDeactivate();

                shopButton.SetActive(false);
                tutorialDialog.SetActive(true);
                ChangeDialogText(4, false);

                TranslatePointer(4, -35, 0);
                breeding++;
            }
            // A separate check, not an else: the call that raises breeding from 1 to 2 also runs
            // this block, so text 6 and the new pointer position replace text 4 in that same call.
            if(breeding == 2)
            {
                DeactivateWhatToDeactivate();

                shopButton.SetActive(true);
                tutorialDialog.SetActive(true);
                ChangeDialogText(6, false);

                TranslatePointer(193, -88, -117);
            }
        }
    }

    //Upgrade button tutorial
    public void FirstUpgrade()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            tutorialDialog.SetActive(false);
            TranslatePointer(50, -140, 0);
        }
    }

    //Hall upgraded tutorial
    public void HallUpgraded()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            shopButton.SetActive(true);
            tutorialDialog.SetActive(true);
            ChangeDialogText(5, false);

            TranslatePointer(193, -88, -117);

            // Closes the hall again once it has been upgraded.
            canOpenHall = false;
        }
    }

    ///Breeding cave breed button tutorial
    public void FirstBreedingCaveBreed()
    {
        if (FirstTime())
        {
            // cave goes 0, 1, 2 and then stays at 2. The first call hides the cave's close and
            // sell buttons and starts the swipe hint. The second closes the cave. Later calls hide
            // the hatch close button.
            if(cave == 0)
            {
                DeactivateWhatToDeactivate();

                breedingCaveCloseButton.SetActive(false);
                breedingCaveSellButton.SetActive(false);

                // The pointer's first child must carry an Animator with a swipeAnim trigger.
                pointer.GetChild(0).GetComponent<Animator>().SetTrigger("swipeAnim");
                TranslatePointer(0, 0, 0);

                cave++;
            }
            else if (cave == 1)
            {
                DeactivateWhatToDeactivate();

                TranslatePointer(60, -100, 0);

                canOpenBreedingCave = false;

                cave++;
            }
            else if (cave == 2)
            {
                DeactivateWhatToDeactivate();

                hatchCloseButton.SetActive(false);

                TranslatePointer(0, -35, 0);

                canOpenBreedingCave = false;
            }
        }
    }

    ///Breeding cave click the egg tutorial
    public void FirstDrop()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            // drop goes from 0 to 1 and then stays there.
            if(drop == 0)
            {
                TranslatePointer(188, 0, 0);
                drop++;
            }
            else if (drop == 1)
            {
                // Rebind returns the pointer's Animator to its default state, ending the swipe
                // hint started by FirstBreedingCaveBreed.
                pointer.GetChild(0).GetComponent<Animator>().Rebind();
                TranslatePointer(0, -134, 0);
            }
        }
    }

    ///Breeding tutorial
    public void FirstBreed()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            TranslatePointer(205, 6, 90);
        }
    }

    ///Breeding speed tutorial
    public void FirstBreedingSpeed()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            shopButton.SetActive(true);
            tutorialDialog.SetActive(true);
            ChangeDialogText(7, false);

            TranslatePointer(193, -88, -117);    
        }
    }

    ////Hatching tutorial
    public void FirstHatch()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            tutorialDialog.SetActive(true);
            // The dialog's anchors and pivot move to the bottom-right corner, so the offset below
            // is measured from that corner. The change lasts for all later dialog texts.
            BottomRightAnchorPreset(tutorialDialog.transform.GetChild(0).gameObject);
            tutorialDialog.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(-84, 110);
            ChangeDialogText(8, false);

            dragopediaButton.SetActive(true);
            TranslatePointer(-152, -88, 117);
        }
    }

    ///Dragopedia tutorial
    public void FirstDragopedia()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            tutorialDialog.SetActive(false);
            dragopediaButton.SetActive(false);
            TranslatePointer(-107, -94, 0);
        }
    }

    public void FirstDragopediaDragon()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            TranslatePointer(60, -110, 90);
        }
    }

    //Dragopedia close tutorial
    public void FirstDragopediaClose()
    {
        if (FirstTime())
        {
            DeactivateWhatToDeactivate();

            dragopedia.SetActive(false);
            tutorialCanvas.SetActive(false);

            battleButton.SetActive(true);
            tutorialDialog.SetActive(true);
            ChangeDialogText(9, true);

            // The battle button is visible but cannot be used or animated until FinishedTutorial
            // restores both.
            battleButton.GetComponent<Animator>().enabled = false;
            battleButton.GetComponent<Button>().interactable = false;
        }
    }

    ///////////////////////////////////////////////////// Move the pointer end /////////////////////////////////////////////////////


    //Editing anchors to move pointer 
    void BottomRightAnchorPreset(GameObject uiObject)
    {
        RectTransform rectTransform = uiObject.GetComponent<RectTransform>();
        rectTransform.anchorMin = new Vector2(1, 0);
        rectTransform.anchorMax = new Vector2(1, 0);
        // A pivot of (1, 0) puts the object's bottom-right corner at the anchored position.
        rectTransform.pivot = new Vector2(1, 0);
    }

    // Finish tutorial
    public void FinishedTutorial()
    {
        // Reached from the third DialogClick tap. After FirstTime is set to 1, every step that
        // checks FirstTime returns at once.
        if (FirstTime())
        {
            tutorialCanvas.SetActive(false);
            tutorialDialog.SetActive(false);
            Camera.main.GetComponent<TouchCamera>().enabled = true;

            foreach (GameObject toDeactivate in originallyWhatToDeactivate)
            {
                toDeactivate.SetActive(true);
            }

            // Saved through the project's PlayerPrefs wrapper, so the value goes to AdvancedPrefs.
            PlayerPrefs.SetInt("FirstTime", 1);

            shopButton.SetActive(true);
            buildings.SetActive(true);
            battleButton.SetActive(true);
            breedingCaveCloseButton.SetActive(true);
            breedingCaveSellButton.SetActive(true);
            hatchCloseButton.SetActive(true);

            // Restores the fire habitat and fire dragon entries that the habitat steps hid.
            fireHabitat.SetActive(true);
            fireDragon.SetActive(true);

            farm.SetActive(true);
            canOpenBreedingCave = true;
            canOpenPark = true;
            canOpenHall = true;
            battleButton.GetComponent<Animator>().enabled = true;
            battleButton.GetComponent<Button>().interactable = true;
        }
    }
}
