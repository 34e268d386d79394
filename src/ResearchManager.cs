/*
 * On start, re-applies every research saved as done in PlayerPrefs. Each reward raises limits or
 * unlocks spells, and the research's button is disabled; Start first adds the level-0 entry that
 * Unlock writes into.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResearchManager : MonoBehaviour
{
    public ResearchFacilityIdentfier researchFacilityIdentfier;
    public Transform content;

    void Start()
    {
        // Unlock looks up the first level-0 entry by index, so this entry has to exist before any
        // research is applied.
        All.levelsManager.allLevels.Add(new Level { level = 0 , whatToUnlock = new System.Collections.Generic.List<Unlock>() });

        foreach (Research research in researchFacilityIdentfier.allResearches)
        {
            if(PlayerPrefs.GetInt("Research" + research.name) == 1)
            {
                Unlock(research);
            }
        }
    }

    public void Unlock(Research research)
    {
        foreach (string reward in research.rewards)
        {
            // The two checks are independent substring tests, so a reward name matching both kinds
            // runs both branches.
            if (reward.Contains("Habitat") || reward.Contains("Gems"))
            {
                // Each lookup takes the first match and throws if none exists, so the reward must
                // match a building and a counter.
                All.levelsManager.allLevels.Where(x => x.level == 0).ToList()[0].whatToUnlock.Add(new Unlock { name = reward, unlocked = true });
                All.buildingPlacement.allBuildsType.Where(x => x.identificationName == reward).ToList()[0].buildLimit++;
                Resources.FindObjectsOfTypeAll<BuildingsCounting>().Where(x => x.building == reward).ToList()[0].limit++;
            }

            if (reward.Contains("Spell"))
            {
                // Takes the first spell with that exact name, then asks SpellsManager to re-run
                // its unlock pass.
                FindObjectOfType<SpellsManager>().allSpells.Where(x => x.name == reward).ToList()[0].autoUnlock = true;
                FindObjectOfType<SpellsManager>().UnlockSpells();
            }

            // Runs once per reward; a research with no rewards keeps its button active.
            content.Find(research.name).GetComponent<Button>().interactable = false;
        }
    }
}
