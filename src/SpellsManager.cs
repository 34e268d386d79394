/*
 * Queues spells for production in the scene's spell factory, refunds removed ones, shows which
 * spells are unlocked and what they do, and sells an instant finish for gems. ProduceSpell checks
 * coins and a level-based capacity, clones the matching template, builds a queue entry under
 * spellProducingContent and adds the clone to the factory's spellsInProduction list; RemoveSpell
 * reverses this. Every frame, Update sums the remaining time in that list to show or hide the
 * speed-up button and set its gem price. SpeedUpSpells then charges that price.
 */
using UnityEngine;
using Money;
using UnityEngine.UI;

public class SpellsManager : MonoBehaviour
{
    /// <summary>
    /// Templates matched by name; ProduceSpell queues a Clone of the matching entry, not the entry
    /// itself.
    /// </summary>
    public System.Collections.Generic.List<Spell> allSpells;

    /// <summary>
    /// Set only by CalcSpellCapacity; below level 3 none of its branches assign it, so it keeps its
    /// last value, starting at 0, which blocks all production.
    /// </summary>
    private int spellCapacity;

    // Objects
    public GameObject spellProducingContent;
    public GameObject spellInformationCanvas;
    public FloatingText floatingText;
    public GameObject producingSpellPrefab;
    /// <summary>
    /// Found in Start two levels above spellProducingContent; Update needs it as soon as a factory
    /// exists.
    /// </summary>
    private GameObject speedUpButton;
    private Text speedUpText;
    /// <summary>
    /// Recomputed in Update while time remains; SpeedUpSpells charges whatever value was last
    /// stored here.
    /// </summary>
    private int gemsCost;

    private SpellFactoryIdentifier spellFactory;

    /// <summary>
    /// Price text currently in the label, which Update swaps for the new price; it starts as "x",
    /// so the first swap replaces each "x" in the label text.
    /// </summary>
    private string gemsBefore = "x";

    private void Start()
    {
        UnlockSpells();

        speedUpButton = spellProducingContent.transform.parent.parent.Find("SpeedUpButton").gameObject;
        speedUpText = speedUpButton.transform.GetChild(0).GetComponent<Text>();
    }

    void Update()
    {
        // The lookup is repeated each frame until a factory exists in the scene, then the cached
        // one is used.
        if(spellFactory == null)
        {
            spellFactory = FindObjectOfType<SpellFactoryIdentifier>();
        }
        
        if(spellFactory != null)
        {
            float totalTimeRemaining = 0;

            foreach (Spell spell in spellFactory.spellsInProduction)
            {
                totalTimeRemaining += spell.remainingTime;
            }

            // The cast truncates, so less than one second left in total counts as nothing left and
            // hides the button.
            if ((int)totalTimeRemaining != 0)
            {
                speedUpButton.SetActive(true);

                // Half a gem per minute, rounded up: 150 seconds gives 2.5 minutes, 1.25, then 2
                // gems.
                gemsCost = (int) System.Math.Ceiling(((totalTimeRemaining / 60d) / 2d));

                speedUpText.text = speedUpText.text.Replace(gemsBefore, gemsCost.ToString());

                gemsBefore = gemsCost.ToString();
            }
            else
            {
                speedUpButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Capacity is recomputed from the current level on each call. Coins are checked before space,
    /// so a player short of both sees "Not enough coins". An unknown name does nothing.
    /// </summary>
    public void ProduceSpell(string spellName)
    {
        CalcSpellCapacity();

        foreach (Spell spell in allSpells)
        {
            if (spell.name == spellName)
            {
                if (MoneyManager.HasMoney(spell.cost))
                {
                    // Fetched again here, independent of the field cached by Update; the remove
                    // button below keeps this reference.
                    SpellFactoryIdentifier spellFactory = FindObjectOfType<SpellFactoryIdentifier>();

                    if (spellCapacity > spellFactory.spellsInProduction.Count)
                    {
                        MoneyManager.RemoveMoney(spell.cost);
                        MoneyManager.SaveMoney();
                        
                        // Each queued entry gets its own copy, so its remainingTime and button are
                        // kept apart from the template and from other entries.
                        Spell spellToProduce = (Spell) spell.Clone();
                        spellToProduce.remainingTime = spell.productionTime;
                        
                        GameObject producingSpell = Instantiate(producingSpellPrefab, spellProducingContent.transform);
                        producingSpell.transform.Find("Image").GetComponent<Image>().sprite = spell.icon;
                        producingSpell.transform.Find("Text").GetComponent<Text>().text = Mathf.RoundToInt(spellToProduce.remainingTime / 60) + "m";
                        // The lambda captures this entry's clone, button and factory, so pressing
                        // Remove removes exactly this entry.
                        producingSpell.transform.Find("Remove").GetComponent<Button>().onClick.AddListener(
                            () => { RemoveSpell(producingSpell, spellToProduce, spellFactory); }
                        );
                        // The newest entry is shown at the top of the list.
                        producingSpell.transform.SetAsFirstSibling();

                        spellToProduce.button = producingSpell;
                        
                        spellFactory.spellsInProduction.Add(spellToProduce);
                        spellFactory.allSpellsFinsihed = false;
                        spellFactory.SetSpellsInsideGameobject();

                        return;
                    }

                    floatingText.Create("No more space available");
                    return;
                }

                floatingText.Create("Not enough coins");
                return;
            }
        }
    }

    /// <summary>
    /// Level 3 gives 1 slot, levels 4 and 5 give 2, level 6 and up give 4.
    /// </summary>
    private void CalcSpellCapacity()
    {
        int level = FindObjectOfType<LevelsManager>().level;

        if(level == 3)
        {
            spellCapacity = 1;
        }

        if(level == 4 || level == 5)
        {
            spellCapacity = 2;
        }

        if(level >= 6)
        {
            spellCapacity = 4;
        }
    }

    /// <summary>
    /// Finds the entry by reference, takes it out of the factory list and refunds its full cost
    /// whatever its progress. The spell must still be in the list, because the refund reads cost
    /// from the found entry.
    /// </summary>
    public void RemoveSpell(GameObject button, Spell spell, SpellFactoryIdentifier identifier)
    {
        Spell spellToRemove = null;

        foreach(Spell s in identifier.spellsInProduction)
        {
            if (s == spell)
            {
                spellToRemove = s;
            }                
        }

        identifier.spellsInProduction.Remove(spellToRemove);
        identifier.SetSpellsInsideGameobject();

        MoneyManager.AddMoney(spellToRemove.cost);
        MoneyManager.SaveMoney();

        Destroy(button);
    }

    /// <summary>
    /// A spell is open when the level reaches unlocksAtLevel or autoUnlock is set; locked ones get
    /// the "Black" overlay and a disabled button. Called from Start.
    /// </summary>
    public void UnlockSpells()
    {
        foreach (Spell spellItem in allSpells)
        {
            if(FindObjectOfType<LevelsManager>().level >= spellItem.unlocksAtLevel || spellItem.autoUnlock)
            {
                spellItem.realButton.transform.Find("Black").gameObject.SetActive(false);
                spellItem.realButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                spellItem.realButton.transform.Find("Black").gameObject.SetActive(true);
                spellItem.realButton.GetComponent<Button>().interactable = false;
            }
        }
    }

    /// <summary>
    /// If several spells share the name, the last one wins. Uses the same unlock rule as
    /// UnlockSpells; a locked spell shows the Lock and an empty description.
    /// </summary>
    public void GetSpellInformation(string name)
    {
        Spell spellToDisplay = null;

        foreach(Spell s in allSpells)
        {
            if(s.name == name)
            {
                spellToDisplay = (Spell) s.Clone();
            }
        }

        spellInformationCanvas.SetActive(true);
        spellInformationCanvas.transform.Find("Title").GetComponent<Text>().text = spellToDisplay.name;
        spellInformationCanvas.transform.Find("Image").GetComponent<Image>().sprite = spellToDisplay.icon;

        if (FindObjectOfType<LevelsManager>().level >= spellToDisplay.unlocksAtLevel || spellToDisplay.autoUnlock)
        {
            spellInformationCanvas.transform.Find("Description").GetComponent<Text>().text = spellToDisplay.description;
            spellInformationCanvas.transform.Find("Lock").gameObject.SetActive(false);
        }

        else
        {
            spellInformationCanvas.transform.Find("Description").GetComponent<Text>().text = "";
            spellInformationCanvas.transform.Find("Lock").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets every queued remainingTime to 0 and labels it "Ready"; the next Update then sees a
    /// total of 0 and hides the button.
    /// </summary>
    public void SpeedUpSpells()
    {
        if (MoneyManager.HasCustomMoney("Gems", gemsCost))
        {
            SpellFactoryIdentifier spellFactory = FindObjectOfType<SpellFactoryIdentifier>();

            foreach (Spell spell in spellFactory.spellsInProduction)
            {
                spell.remainingTime = 0;
                spell.button.transform.Find("Text").GetComponent<Text>().text = "Ready";
            }

            MoneyManager.RemoveCustomMoney("Gems", gemsCost);
            MoneyManager.SaveCustomMoney("Gems");
            return;
        }

        floatingText.Create("Not enough gems");
    }
}
