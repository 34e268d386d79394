using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SpellFactorySaves
{
    public DateTime lastTime;                   // The last time playing the game to work out the time difference
    public List<SavedSpell> spellsInProduction = new List<SavedSpell>();      
}

[Serializable]
public class SavedSpell
{
    public string name;
    public float remainingTime;                 // GLOBAL VARIABLES
}

// Spell factory identifier
public class SpellFactoryIdentifier : MonoBehaviour
{
    public List<Spell> spellsInProduction;      // Spells that are being produced in the spell factory instance
    public Vector3[] spawns;                    // GLOBAL VARIABLES
    public DateTime lastTime;                   // The last time playing the game to work out the time difference

    public GameObject producingSpellPrefab;     // GLOBAL VARIABLES

    public GameObject spellParticlesPrefab;     // GLOBAL VARIABLES


    float time = 1;                             // GLOBAL VARIABLES
    float timer;
    [HideInInspector]
    public bool allSpellsFinsihed;              // GLOBAL VARIABLES
    int beforeFinishedSpells;                   // GLOBAL VARIABLES

    // Start function
    void Start()
    {
        // Work out how much time is left of the spell production due to runtime between the placed time vs recall time
        if (lastTime != DateTime.MinValue && !GetComponent<IsABuilding>().isBuilding)
         {
            double seconds = Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds);

            for (int i = 0; i < spellsInProduction.Count; i++)
            {
                // Offline seconds are spent on the spells in order, so a later spell only
                // progresses after the earlier ones finish. For example, 100 seconds with spells
                // of 60 and 80 seconds leaves 0 and 40.
                if (seconds <= 0) break;
                if (spellsInProduction[i].remainingTime <= 0) continue;

                if (spellsInProduction[i].remainingTime <= seconds)
                {
                    seconds -= spellsInProduction[i].remainingTime;
                    spellsInProduction[i].remainingTime = 0;
                }

                // After the branch above sets a spell to zero with seconds left over, this test is
                // false. The loop then carries the leftover on to the next spell.
                if (spellsInProduction[i].remainingTime >= seconds)
                {
                    // The cast drops any fractional seconds.
                    spellsInProduction[i].remainingTime -= (int)seconds;
                    seconds = 0;
                }
            }
        }
        // Destroy the guis if needed
        if (spellsInProduction.Count == 0)
        {
            foreach (Transform child in FindObjectOfType<SpellsManager>().spellProducingContent.transform)
            {
                Destroy(child.gameObject);
            }
        }

        // For every spell, instantiate a virtual spell so the user can see the current spells being produced
        foreach (Spell spell in spellsInProduction)
        {
            GameObject producingSpell = Instantiate(producingSpellPrefab, FindObjectOfType<SpellsManager>().spellProducingContent.transform);
            producingSpell.transform.Find("Image").GetComponent<Image>().sprite = spell.icon;
            // The remaining time is shown in whole minutes, rounded. For example, 150 seconds
            // shows as "3m".
            producingSpell.transform.Find("Text").GetComponent<Text>().text = Mathf.RoundToInt(spell.remainingTime / 60) + "m";
            producingSpell.transform.Find("Remove").GetComponent<Button>().onClick.AddListener(() => 
            { 
                FindObjectOfType<SpellsManager>().RemoveSpell(producingSpell, spell, this); 
            });
            // Making each entry the first sibling lists them in reverse order of production.
            producingSpell.transform.SetAsFirstSibling();


            spell.button = producingSpell;
        }

        // START THE SPAWNING OF THE SPELLS INSIDE THE SPELL FACTORY
        StartCoroutine(StartSpellsCoroutine());

        timer = time;
    }

    // Fixed Update function
    void FixedUpdate()
    {
        timer -= Time.fixedDeltaTime;

        // Every second take 1 second off the first spell that is has remaining time
        // Only once per second
        if(timer <= 0 && !GetComponent<IsABuilding>().isBuilding)
        {
            if (spellsInProduction.Count > 0)
            {
                for (int i = 0; i < spellsInProduction.Count; i++)
                {
                    if (spellsInProduction[i].remainingTime > 0)
                    {
                        spellsInProduction[i].remainingTime--;
                        break;
                    }
                }
            }
            timer = time;
        }

        // A finished count higher than the last tick's count means a spell just finished, so the
        // display is rebuilt. Once every spell has finished, allSpellsFinsihed stops this check.
        if (!allSpellsFinsihed)
        {
            int count = 0;
            foreach (Spell spell in spellsInProduction)
            {
                if (spell.remainingTime <= 0)
                {
                    count++;
                }
            }
            if (count > beforeFinishedSpells)
            {
                allSpellsFinsihed = count == spellsInProduction.Count;
                StartCoroutine(StartSpellsCoroutine());
            }
            beforeFinishedSpells = count;
        }
    }

    IEnumerator StartSpellsCoroutine()
    {
        // The short delay gives Destroy calls made earlier in the frame time to take effect before
        // rebuilding.
        yield return new WaitForSeconds(.1f);
        SetSpellsInsideGameobject();
    }

    // Spawns the spells when the fixed update detects that theres a spell that finished
    public void SetSpellsInsideGameobject()
    {
        foreach (Transform child in transform)
        {
            if(child.transform.name == "Spell")
            {
                Destroy(child.gameObject);
            }
        }
        if(transform.Find("Particles") != null)
        {
            Destroy(transform.Find("Particles").gameObject);
        }

        foreach (Spell spell in spellsInProduction)
        {
            // Only the first spell still in production is shown, at spawns[0], together with
            // particles.
            if(spell.remainingTime > .1f)
            {
                GameObject intatiatedSpell = Instantiate(spell.prefab, transform);
                intatiatedSpell.transform.localScale = new Vector3(.75f, .75f, .75f);
                intatiatedSpell.transform.localPosition = spawns[0];
                intatiatedSpell.transform.name = "Spell";

                GameObject intatiatedParticles = Instantiate(spellParticlesPrefab, transform);
                intatiatedParticles.transform.name = "Particles";

                // Fix the spawned spells so they are decorative only and cannot be touched
                intatiatedSpell.GetComponent<SpellController>().isDecorative = true;
                Destroy(intatiatedSpell.GetComponent<Collider>());
                Destroy(intatiatedSpell.GetComponent<Rigidbody>());
                break;
            }
        }

        for (int i = 0; i < spellsInProduction.Count; i++)
        {
            if (spellsInProduction[i].remainingTime <= 0)
            {
                GameObject intatiatedSpell = Instantiate(spellsInProduction[i].prefab, transform);
                intatiatedSpell.transform.localScale = new Vector3(.75f, .75f, .75f);
                // Finished spells are placed at spawns[i + 1], so spawns needs one more entry than
                // the number of spells.
                intatiatedSpell.transform.localPosition = spawns[i + 1];
                intatiatedSpell.transform.name = "Spell";

                // Fix the spawned spells so they are decorative only and cannot be touched
                intatiatedSpell.GetComponent<SpellController>().isDecorative = true;
                Destroy(intatiatedSpell.GetComponent<Collider>());
                Destroy(intatiatedSpell.GetComponent<Rigidbody>());
            }
        }
    }
}
