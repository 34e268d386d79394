/*
 * Runs a test arena with two jobs. In manual mode, LoadPlayArea moves the camera, swaps canvases
 * and builds one button per dragon type, spell and owned extra. Clicking a button records the
 * choice in MultiplayerManager's static selection, and ExitPlayArea undoes all of it. In
 * simulation mode, StartSimulation sets isSimulating and Update then steps through every ordered
 * pair of dragon types, one duel at a time, spawning the pair and recording both health
 * percentages when the duel ends. When the pairs run out, StopSimulation turns the results into
 * per-type bar graphs, a relativePower value on each prefab and a text report on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using IO = System.IO;

public class PlayAreaManager : MonoBehaviour
{
    public GameObject playArea, HUDCanvas, dragonsUnionCanvas, simulationCanvas, battleCanvas;
    public GameObject dragonsList;
    public DragonsPlacement dragonsPlacement;
    public AllDragons allDragons;
    public Text defendersText, percentageText;
    public GameObject buttonPrefab ;
    public static bool defenders, isInPlayArea;
    /// <summary>
    /// Holds the two live fighters of the current duel, in spawn order; an empty list is the signal
    /// for Update to spawn the next pair.
    /// </summary>
    List<GameObject> dragonsInSimulation = new List<GameObject>();
    public Vector3 firstSimulationSpawnPosition, secondSimulationSpawnPosition;

    /// <summary>
    /// Results keyed by the first fighter's instance transform name; each list holds one entry per
    /// finished duel in which that fighter came first.
    /// </summary>
    Dictionary<string, List<SimulatedBattle>> allSimulations = new Dictionary<string, List<SimulatedBattle>>();
    public static bool isSimulating;
    /// <summary>
    /// Pair indices into allDragonsType, advanced one duel per empty frame.
    /// </summary>
    int firstDragon, enemyDragon;

    void Start()
    {
        playArea.SetActive(false);
    }

    void Update()
    {
        if (isSimulating)
        {
            if(dragonsInSimulation.Count == 0)
            {
                // Example with 3 types: pairs run (0,0),(0,1),(0,2), then enemyDragon hits 3,
                // which moves to (1,0), and so on until firstDragon reaches 3 and the run stops
                // after 9 duels, including each type against itself.
                int count = dragonsPlacement.allDragonsType.Count;

                // When the enemy index passes the last type, the row is done: move to the next
                // first fighter and restart enemies at 0.
                if(enemyDragon == count)
                {
                    firstDragon++;
                    enemyDragon = 0;
                }
                if(firstDragon == count)
                {
                    StopSimulation();
                    return;
                }
                Dragon drag1 = dragonsPlacement.allDragonsType[firstDragon];
                Dragon drag2 = dragonsPlacement.allDragonsType[enemyDragon];
                // defenders is true during the first spawn call and false during the second, and
                // it stays false afterwards.
                defenders = true;
                GameObject dragonInstance1 = FindObjectOfType<BuildingMenu>().SpawnMultiplayerDragon(drag1, firstSimulationSpawnPosition, false);
                defenders = false;
                GameObject dragonInstance2 = FindObjectOfType<BuildingMenu>().SpawnMultiplayerDragon(drag2, secondSimulationSpawnPosition, false);

                dragonsInSimulation.Add(dragonInstance1);
                dragonsInSimulation.Add(dragonInstance2);

                enemyDragon++;
            }
            else
            {
                DragonIdentifier drag1 = dragonsInSimulation[0].GetComponent<DragonIdentifier>();
                DragonIdentifier drag2 = dragonsInSimulation[1].GetComponent<DragonIdentifier>();

                // A duel ends when either side is at or below zero health; a pair that includes a
                // Healer ends on the first frame it is checked, with whatever health both have
                // then.
                if(drag1.currentHealth <= 0 || drag2.currentHealth <= 0 || drag1.attackType == AttackType.Healer || drag2.attackType == AttackType.Healer)
                {
                    // The list is cleared before recording, so the next frame spawns the next
                    // pair; the old instances are only zeroed by KillAll below, not destroyed
                    // here.
                    dragonsInSimulation = new List<GameObject>();

                    if (!allSimulations.ContainsKey(drag1.transform.name))
                    {
                        allSimulations.Add(drag1.transform.name, new List<SimulatedBattle>());
                    }

                    SimulatedBattle sim = new SimulatedBattle();

                    sim.enemy = drag2.transform.name;
                    // Percentage truncated toward zero by the int cast, and negative when health
                    // went below zero, e.g. -10 of 100 gives -10; StopSimulation draws negative
                    // values as downward bars.
                    sim.remainingHealth = (int)(drag1.currentHealth / drag1.maxHealth * 100);
                    sim.enemyRemainingHealth = (int)(drag2.currentHealth / drag2.maxHealth * 100);

                    allSimulations[drag1.transform.name].Add(sim);

                    KillAll();
                }
            }
        }
    }

    public void LoadPlayArea()
    {
        playArea.SetActive(true);
        // The camera is fixed on the arena at (-300,0,0) with size 22.5, and touch control is
        // turned off; ExitPlayArea restores (0,50,0), size 30 and touch.
        FindObjectOfType<Camera>().gameObject.transform.position = new Vector3(-300, 0, 0);
        FindObjectOfType<Camera>().orthographicSize = 22.5f;
        FindObjectOfType<Camera>().GetComponent<TouchCamera>().enabled = false;

        HUDCanvas.SetActive(false);
        dragonsUnionCanvas.SetActive(false);
        battleCanvas.SetActive(true);

        isInPlayArea = true;

        // Every button is parented under dragonsList, which lets ExitPlayArea remove them all by
        // clearing that one parent.
        SetDragonsButtons();
        SetSupplyDropButton();
        SetBattleStandardButton();
        SetSpellsButtons();
    }

    /// <summary>
    /// The exit button: undoes LoadPlayArea, stops the simulation and removes the fighters and
    /// the spawn buttons.
    /// </summary>
    public void ExitPlayArea()
    {
        isSimulating = false;
        foreach (MultiplayerDragon dragon in FindObjectsOfType<MultiplayerDragon>())
        {
            // Each dragon's pool object is destroyed along with it, and the static spawn lists are
            // replaced so no destroyed transforms stay listed.
            Destroy(dragon.pool);
            Destroy(dragon.gameObject);
        }
        MultiplayerManager.spawnedDefenseDragons = new List<Transform>();
        MultiplayerManager.spawnedMultiplayerDragons = new List<Transform>();
        foreach (Transform button in dragonsList.transform)
        {
            Destroy(button.gameObject);
        }

        playArea.SetActive(false);
        battleCanvas.SetActive(false);
        HUDCanvas.SetActive(true);
        isInPlayArea = false;
        defenders = false;
        MultiplayerManager.selectedDragon = null;
        MultiplayerManager.selectedSpell = null;

        FindObjectOfType<Camera>().gameObject.transform.position = new Vector3(0, 50, 0);
        FindObjectOfType<Camera>().orthographicSize = 30;
        FindObjectOfType<Camera>().GetComponent<TouchCamera>().enabled = true;
    }

    private void SetDragonsButtons()
    {
        foreach (Dragon dragon in dragonsPlacement.allDragonsType)
        {
            // Types whose prefab lacks a DragonIdentifier get no button.
            if(dragon.prefab.GetComponent<DragonIdentifier>() != null)
            {
                GameObject spawnedButton = Instantiate(buttonPrefab, dragonsList.transform);
                spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;
                spawnedButton.transform.Find("Text").GetComponent<Text>().text = "";
                ((RectTransform)spawnedButton.transform).transform.Find("Image").localPosition = new Vector3(0, 0, 0);

                if (dragon.prefab.GetComponent<DragonIdentifier>().isAMasterDragon)
                {
                    // Master dragons start at -5; ResizeSpawnButton treats a count of exactly -10
                    // as the cue to fire the master's ability instead of selecting it.
                    spawnedButton.GetComponent<DragonButton>().count = -5;
                }

                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
                // The lambda captures this iteration's button and dragon, so each button selects
                // its own type.
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(() => ResizeSpawnButton(spawnedButton, dragon));
            }
        }
    }

    private void SetSupplyDropButton()
    {
        // Shown only when a DonatedDragon string is saved; the button carries a bare Dragon whose
        // only field is the name "SupplyDrop", with a count of 1.
        if(PlayerPrefs.GetString("DonatedDragon") != "")
        {
            GameObject dropButton = Instantiate(buttonPrefab, dragonsList.transform);
            dropButton.transform.Find("Image").GetComponent<Image>().sprite = FindObjectOfType<MultiplayerManager>().supplyDropIcon;
            dropButton.GetComponent<DragonButton>().count = 1;
            dropButton.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
            dropButton.GetComponent<Button>().onClick.AddListener(() => ResizeSpawnButton(dropButton, new Dragon { name = "SupplyDrop" }));
        }
    }

    private void SetBattleStandardButton()
    {
        if(PlayerPrefs.GetInt("BattleStandard") > 0)
        {
            GameObject battleStandButton = Instantiate(buttonPrefab, dragonsList.transform);
            battleStandButton.transform.Find("Image").GetComponent<Image>().sprite = FindObjectOfType<MultiplayerManager>().battleStandardIcon;
            battleStandButton.GetComponent<DragonButton>().count = 1;
            battleStandButton.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
            battleStandButton.GetComponent<Button>().onClick.AddListener(() => ResizeSpawnButton(battleStandButton, new Dragon { name = "BattleStandard" }));
        }
    }

    private void SetSpellsButtons()
    {
        foreach (Spell spell in FindObjectOfType<SpellsManager>().allSpells)
        {
            GameObject spawnedButton = Instantiate(buttonPrefab, dragonsList.transform);
            spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = spell.icon;
            spawnedButton.transform.Find("Text").GetComponent<Text>().text = "";
            // Spell buttons drop their DragonButton, since ResizeSpellButton never reads a count;
            // Destroy takes effect at the end of the frame.
            Destroy(spawnedButton.GetComponent<DragonButton>());

            spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
            spawnedButton.transform.GetComponent<Button>().onClick.AddListener(() => ResizeSpellButton(spawnedButton, spell));
        }
    }

    public void ResizeSpawnButton(GameObject button, Dragon dragon)
    {
        if (button.GetComponent<DragonButton>().count != -10)
        {
            // All siblings go back to scale 1 first, so only the chosen button stays enlarged at
            // 1.1.
            foreach (Transform child in button.transform.parent)
            {
                child.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }

            button.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1);
            // Choosing a dragon clears the spell, and ResizeSpellButton does the reverse, so at
            // most one of the two is selected.
            MultiplayerManager.selectedDragon = dragon;
            MultiplayerManager.selectedSpell = null;
            FindObjectOfType<MultiplayerManager>().selectedButton = button;
        }
        else
        {
            // Finds the live master by its identificationName as a scene object name and uses the
            // button up by destroying it.
            GameObject.Find(dragon.identificationName).GetComponent<MasterDragonController>().DoAbility();
            Destroy(button);
        }
    }

    public void ResizeSpellButton(GameObject button, Spell spell)
    {
        foreach (Transform child in button.transform.parent)
        {
            child.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        button.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1);
        MultiplayerManager.selectedSpell = spell;
        MultiplayerManager.selectedDragon = null;
        FindObjectOfType<MultiplayerManager>().selectedButton = button;
    }

    public void SwitchTeam()
    {
        defenders = !defenders;
        if (defenders)
        {
            defendersText.text = "Defenders";
        }
        else
        {
            defendersText.text = "Attackers";
        }
    }

    public void KillAll()
    {
        // Zeroes every DragonIdentifier in the scene, not just the current pair.
        DragonIdentifier[] instances = FindObjectsOfType<DragonIdentifier>();

        foreach (DragonIdentifier instance in instances)
        {
            instance.currentHealth = 0;
        }
    }

    /// <summary>
    /// Clears the pair list so the first Update spawns a new duel, and an earlier run's results;
    /// indices are left as StopSimulation last reset them.
    /// </summary>
    public void StartSimulation()
    {
        isSimulating = true;
        dragonsInSimulation = new List<GameObject>();
        allSimulations = new Dictionary<string, List<SimulatedBattle>>();
    }

    public void StopSimulation()
    {
        isSimulating = false;
        // The indices are reset here, not in StartSimulation, so the next run starts again from
        // pair (0,0).
        firstDragon = 0;
        enemyDragon = 0;
        DragonsPlacement _dp = FindObjectOfType<DragonsPlacement>();
        string report = string.Empty;

        
        string[] keys = allSimulations.Keys.ToArray();
        foreach (string key in keys)
        {
            int battleCounter = 0;
            float totalPower = 0;
            float statsGraphicHeight = 400f;
            GameObject statsParent = new GameObject(key);
            statsParent.transform.parent = simulationCanvas.transform;
            statsParent.AddComponent<RectTransform>().localScale = Vector3.one;

            foreach (SimulatedBattle sim in allSimulations[key])
            {
                // Duels with equal percentages, such as both at 0, are left out of the report and
                // of totalPower, but they still get a bar and still count in the average below.
                if(sim.remainingHealth != sim.enemyRemainingHealth)
                {
                    report += Environment.NewLine + key + " vs " + sim.enemy + ": " + sim.remainingHealth + "% " + sim.enemyRemainingHealth + "%";

                    foreach (Dragon dragon in _dp.allDragonsType)
                    {
                        if(dragon.identificationName == sim.enemy)
                        {
                            if(sim.remainingHealth > sim.enemyRemainingHealth)
                            {
                                // A win adds own health times the enemy's absolutePower/100; e.g.
                                // 60% against an enemy with power 50 adds 30.
                                totalPower += (sim.remainingHealth * (dragon.prefab.GetComponent<DragonIdentifier>().absolutePower / 100f));
                            }
                            else
                            {
                                // A loss subtracts the enemy's health divided by its power/100;
                                // e.g. an enemy left at 60% with power 50 subtracts 120.
                                totalPower -= (sim.enemyRemainingHealth / (dragon.prefab.GetComponent<DragonIdentifier>().absolutePower / 100f));
                            }

                            break;
                        }                      
                    }

                   
                }

                GameObject statGraphics = new GameObject(sim.enemy);
                statGraphics.transform.parent = statsParent.transform;
                // Adding an Image also gives the object a RectTransform, which the next lines rely
                // on.
                statGraphics.AddComponent<Image>();
                statGraphics.GetComponent<RectTransform>().localScale = Vector3.one;

                // Bar width for n duels is 400/(n+3(n-1)); for n=5 that is 400/17, about 23.5, and
                // bar i sits at i*23.5+3i, shifted left by 200.
                float widthHeightRate = statsGraphicHeight / (allSimulations[key].Count + (3 * (allSimulations[key].Count - 1)));
                float remainingHealth = Mathf.Abs(sim.remainingHealth);
                statGraphics.GetComponent<RectTransform>().sizeDelta = new Vector2(widthHeightRate, remainingHealth);

                float xPos = battleCounter * widthHeightRate + (battleCounter * 3);
                // The bar is centred at half its height, so it rises from y=0 for a positive
                // percentage and hangs below it for a negative one.
                float yPos = remainingHealth / 2;
                if(sim.remainingHealth < 0)
                {
                    yPos = -yPos;
                }

                statGraphics.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos - (statsGraphicHeight / 2), yPos);
                battleCounter++;
            }

            foreach (Dragon dragon in _dp.allDragonsType)
            {
                if (dragon.identificationName == key)
                {
                    // Matched against identificationName, while the key is the instance transform
                    // name; the average divides by every duel, draws included.
                    dragon.prefab.GetComponent<DragonIdentifier>().relativePower = totalPower / allSimulations[key].Count;
                }
            }
            statsParent.SetActive(false);
        }
        // Overwrites Simulation.txt in persistentDataPath on each run; the report is a list of
        // "key vs enemy: a% b%" lines.
        IO.File.WriteAllText(Application.persistentDataPath + "/Simulation.txt", report);
    }
}
