/*
 * Trains dragons and turns their training history into stat boosts. Each dragon's progress is one
 * PlayerPrefs int under its identificationName plus "L". The first decimal digit is the level, and
 * each later digit is the option chosen at that level. Start reads the levels into allDragonsLevel
 * and builds dragonBoosts. OpenTrainDragonCanvas shows the two options for the next level of the
 * dragon's TrainType; a click calls StartTraining, which charges coins unless the book is active
 * and hands off to TrainingCampIdentifier. Train writes the new level and choice and rebuilds the
 * boosts.
 */
using System.Collections.Generic;
using Money;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

[System.Serializable]
public class TrainType
{
    public string name;
    public List<NewLevel> levels;
}

[System.Serializable]
public class NewLevel
{
    /// <summary>
    /// The shown code reads only the first two entries; the stored choice digit indexes into this
    /// array.
    /// </summary>
    public BoostChose[] choses;
}

[System.Serializable]
public class BoostChose
{
    public BoostType boostType;
    public float amount;
}

[System.Serializable]
public class DragonBoost
{
    public string name;
    public float damage;
    public float health;
    public float attackSpeed;
}


public class TrainingCampManager : MonoBehaviour
{
    public Dictionary<string, int> allDragonsLevel = new Dictionary<string, int>();

    public int maximumLevel;
    /// <summary>
    /// Indexed by the current level before training, so costs[0] pays for level 1 to level 2.
    /// </summary>
    public int[] costs;
    public float[] trainingTimes;

    public List<TrainType> trainTypes = new List<TrainType>();
    /// <summary>
    /// Indexed by the integer value of BoostType.
    /// </summary>
    public Sprite[] boostsIcons;

    public List<DragonBoost> dragonBoosts = new List<DragonBoost>();

    // Objects
    public GameObject trainingCampCanvas, dragonToTrainCanvas;

    private void Start()
    {
        foreach(Dragon dragon in FindObjectOfType<DragonsPlacement>().allDragonsType)
        {
            // Only the first digit counts: a stored 210 gives level 2, and an unset key reads 0,
            // giving level 0.
            allDragonsLevel.Add(dragon.identificationName, System.Int32.Parse(PlayerPrefs.GetInt(dragon.identificationName + "L").ToString()[0].ToString()));
        }

        ChangeDragonsStats();
    }

    public void OpenTrainDragonCanvas(Dragon dragon, int level)
    {
        dragonToTrainCanvas.SetActive(true);
        
        dragonToTrainCanvas.transform.Find("Title").GetComponent<Text>().text = dragon.name;
        // Levels are zero-based and shown one-based: level 0 reads "Level 1 → Level 2".
        dragonToTrainCanvas.transform.Find("Level").GetComponent<Text>().text = "Level " + (level + 1).ToString() + " → Level " + (level + 2).ToString();
        dragonToTrainCanvas.transform.Find("Cost").GetComponent<Text>().text = costs[level].ToString();
        
        if(PlayerPrefs.GetInt("BookUsed") == 1)
        {
            dragonToTrainCanvas.transform.Find("Strike").gameObject.SetActive(true);
        }
        
        else
        {
            dragonToTrainCanvas.transform.Find("Strike").gameObject.SetActive(false);
        }

        dragonToTrainCanvas.transform.Find("Image").GetComponent<Image>().sprite = dragon.icon;
        
        // This is replaced by the matching TrainType's entry; a match is needed, because this
        // fallback has no choses set.
        NewLevel nextLevel = new NewLevel();

        foreach (TrainType trainType in trainTypes)
        {
            if(trainType.name == dragon.fightingType)
            {
                nextLevel = trainType.levels[level];
            }
        }
        
        // Exactly two options, held in the children named Training1 and Training2.
        for(int i = 0; i < 2; i++)
        {
            Transform chose = dragonToTrainCanvas.transform.Find("Training" + (i + 1).ToString());

            chose.Find("Text").GetComponent<Text>().text = nextLevel.choses[i].boostType.ToString();
            
            if(nextLevel.choses[i].boostType == BoostType.AttackSpeed)
            {
                chose.Find("Text").GetComponent<Text>().text = "Attack Speed";
                chose.Find("Text").GetComponent<Text>().fontSize = 10;
            }
            
            else
            {
                chose.Find("Text").GetComponent<Text>().fontSize = 15;
            }

            chose.Find("Image").GetComponent<Image>().sprite = boostsIcons[(int)nextLevel.choses[i].boostType];
            chose.Find("Value").GetComponent<Text>().text = "+" + nextLevel.choses[i].amount;
            
            // The canvas is reused for every dragon, so handlers from an earlier opening are
            // cleared first; otherwise they would fire too.
            chose.GetComponent<Button>().onClick.RemoveAllListeners();
            chose.GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
            
            chose.GetComponent<Button>().onClick.AddListener(
                () => { StartTraining(dragon, level, System.Int32.Parse(chose.transform.name.Replace("Training", "")) - 1); }
            );
        }
    }

    /// <summary>
    /// level is the current level and chose the option index 0 or 1. Both paths send the same
    /// analytics event and pass the same arguments on.
    /// </summary>
    public void StartTraining(Dragon dragon, int level, int chose)
    {
        // With the book active, training costs no coins and the camp's canvas is hidden at once;
        // the training canvas still closes through its CanvasAnimator, which moves back out the
        // children that OpenTrainDragonCanvas finds directly under it.
        if (PlayerPrefs.GetInt("BookUsed") == 0)
        {
            if (MoneyManager.HasMoney(costs[level]))
            {
                MoneyManager.RemoveMoney(costs[level]);
                MoneyManager.SaveMoney();

                Analytics.CustomEvent("dragonTrained", new Dictionary<string, object>
                {
                    { "Name: ", dragon.name },
                    { "Level: ", level },
                    { "Chose: ", chose }
                });

                trainingCampCanvas.GetComponent<CanvasAnimator>().Close();
                dragonToTrainCanvas.GetComponent<CanvasAnimator>().Close();

                FindObjectOfType<TrainingCampIdentifier>().StartTraining(dragon, level, chose);
                return;
            }

            // With too few coins, both canvases stay open.
            FindObjectOfType<FloatingText>().Create("Not enough coins");
            return;
        }

        Analytics.CustomEvent("dragonTrained", new Dictionary<string, object>
        {
            { "Name: ", dragon.name },
            { "Level: ", level },
            { "Chose: ", chose }
        });

        trainingCampCanvas.SetActive(false);
        dragonToTrainCanvas.GetComponent<CanvasAnimator>().Close();

        FindObjectOfType<TrainingCampIdentifier>().StartTraining(dragon, level, chose);
    }

    public void Train(string dragonName, int level, int chose)
    {
        // The key is the name with its spaces removed.
        allDragonsLevel[dragonName.Replace(" ", "")] = level + 1;

        // Replaces the first digit with the new level, keeps the earlier choices and appends this
        // one. An unset key reads as 0, so training from level 0 with option 1 stores 11. Training
        // again from level 1 with option 0 then stores 210.
        PlayerPrefs.SetInt(dragonName.Replace(" ", "") + "L", System.Int32.Parse((level + 1).ToString() + PlayerPrefs.GetInt(dragonName.Replace(" ", "") + "L").ToString().Remove(0, 1) + chose.ToString()));
        ChangeDragonsStats();
    }

    /// <summary>
    /// Rebuilt from scratch on each call, one entry per dragon whose fightingType matches a
    /// TrainType.
    /// </summary>
    private void ChangeDragonsStats()
    {
        DragonsPlacement dragonsPlacement = FindObjectOfType<DragonsPlacement>();

        dragonBoosts = new List<DragonBoost>();

        foreach (Dragon dragon in dragonsPlacement.allDragonsType)
        {
            foreach (TrainType trainingType in trainTypes)
            {
                if (trainingType.name == dragon.fightingType)
                {
                    int dragonLevel = System.Int32.Parse(PlayerPrefs.GetInt(dragon.identificationName + "L").ToString()[0].ToString());
                    DragonBoost boost = new DragonBoost();
                    boost.name = dragon.identificationName;

                    for (int i = 0; i < dragonLevel; i++)
                    {
                        // Digit i+1 is the option chosen when training from level i: with 210,
                        // level 0 used option 1 and level 1 used option 0.
                        int chose = System.Int32.Parse(PlayerPrefs.GetInt(dragon.identificationName + "L").ToString()[i + 1].ToString());
                        BoostChose choosenBoost = trainingType.levels[i].choses[chose];

                        if (choosenBoost.boostType == BoostType.Health)
                        {
                            boost.health += choosenBoost.amount;
                        }

                        if (choosenBoost.boostType == BoostType.Damage || choosenBoost.boostType == BoostType.Healing)
                        {
                            boost.damage += choosenBoost.amount;
                        }

                        if (choosenBoost.boostType == BoostType.AttackSpeed)
                        {
                            boost.attackSpeed += choosenBoost.amount;
                        }
                    }

                    dragonBoosts.Add(boost);
                }
            }
        }
    }

    /// <summary>
    /// Works only while BookUsed is 0. It takes one DragonsBook from the stored count, closes the
    /// camp canvas and shows the DragonsBook object under the training camp.
    /// </summary>
    public void UseBook()
    {
        if (PlayerPrefs.GetInt("BookUsed") == 0)
        {
            PlayerPrefs.SetInt("BookUsed", 1);
            PlayerPrefs.SetInt("DragonsBook", PlayerPrefs.GetInt("DragonsBook") - 1);

            trainingCampCanvas.SetActive(false);
            FindObjectOfType<TrainingCampIdentifier>().transform.Find("DragonsBook").gameObject.SetActive(true);
            return;
        }

        FindObjectOfType<FloatingText>().Create("Book already activated");
    }
}
