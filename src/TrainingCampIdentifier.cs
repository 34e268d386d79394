using System;
using UnityEngine;

[Serializable]
public class TrainingCampSaves
{
    public string dragonGettingTrained;
    public float remainingTime;
    public int[] choseInfo;
    public DateTime lastTime;
}

// Training camp identifer
public class TrainingCampIdentifier : MonoBehaviour
{
    public string dragonGettingTrained;             // GLOBAL VARIABLES
    public float remainingTime;                     // GLOBAL VARIABLES
    public int[] choseInfo;                         // GLOBAL VARIABLES
    public bool trainFinished;                      // GLOBAL VARIABLES
    public DateTime lastTime;                       // The last time playing the game to work out the time difference

    GameObject spawnedDragon;                       // GLOBAL VARIABLES

    float time = 1;                                 // GLOBAL VARIABLES
    float timer;                                    // GLOBAL VARIABLES

    // Start function
    void Start()
    {
        // Instantiate the dragon wrapped inside the wood thingy
        if (dragonGettingTrained != "")
        {
            // The dragon type is found by name. If no type matches, nothing is spawned.
            foreach (Dragon dragon in FindObjectOfType<DragonsPlacement>().allDragonsType)
            {
                if(dragon.name == dragonGettingTrained)
                {
                    SpawnDragon(dragon);

                    break;
                }
            }

            // Check how much time has passed when the game was not loaded and extract that value to the training camp (can be negative)
            if (lastTime != DateTime.MinValue && remainingTime > 0)
            {
                double seconds = Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds);
                remainingTime -= (float)seconds;
            }

            // The particles on the first child only play while training is still running.
            if(remainingTime > 0)
            {
                transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }
        }
        if (PlayerPrefs.GetInt("BookUsed") == 1)
        {
            transform.Find("DragonsBook").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("DragonsBook").gameObject.SetActive(false);
        }
    }

    // Fixed update function
    void FixedUpdate()
    {
        if(dragonGettingTrained != "")
        {
            if (remainingTime > 0)
            {
                timer += Time.fixedDeltaTime;

                // One second of training is taken off per second of play.
                if (timer >= time)
                {
                    remainingTime--;
                    timer = 0;

                }
            }
            else
            {
                transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
                trainFinished = true;
            }
        }
    }

    // Start training function
    public void StartTraining(Dragon dragon, int level, int chose)
    {
        // Spawn the dragon
        SpawnDragon(dragon);

        dragonGettingTrained = dragon.name;

        choseInfo = new int[2];

        choseInfo[0] = level;
        choseInfo[1] = chose;


        // trainingTimes is in minutes and is indexed by level. For example, 5 minutes gives 300
        // seconds.
        remainingTime = FindObjectOfType<TrainingCampManager>().trainingTimes[level] * 60;

        // When the book is used, training finishes at once and the book is used up.
        if (PlayerPrefs.GetInt("BookUsed") == 1)
        {
            transform.Find("DragonsBook").gameObject.SetActive(false);
            PlayerPrefs.SetInt("BookUsed", 0);
            remainingTime = 0;
            trainFinished = true;
        }
        else
        {
            // The notification text drops " Dragon" from the type name.
            GetComponent<IsABuilding>().notificationIdentifier = NotificationManager.SendNotification("Training Camp", dragon.name.Replace(" Dragon", "") + " Type has been trained 💪🏻", DateTime.UtcNow.AddSeconds(remainingTime));
            transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        }
    }

    // Spawns the dragon gameobject in the facility
    void SpawnDragon(Dragon dragon)
    {
        spawnedDragon = Instantiate(dragon.prefab);

        spawnedDragon.transform.parent = transform;
        spawnedDragon.transform.localPosition = new Vector3(1.5f, -1.35f, 2);
        // Master dragons sit higher, at y 0 instead of -1.35.
        if (dragon.prefab.GetComponent<DragonIdentifier>().isAMasterDragon)
        {
            spawnedDragon.transform.localPosition = new Vector3(1.5f, 0f, 2);
        }
    }

    // Finish train function, resets all variables and adds the dragon
    public void FinishTrain()
    {
        // The level shown is choseInfo[0] + 2, meaning the stored level is two below the level
        // reached.
        FindObjectOfType<FloatingText>().Create(dragonGettingTrained + " is now level " + (choseInfo[0] + 2));
        FindObjectOfType<TrainingCampManager>().Train(dragonGettingTrained, choseInfo[0], choseInfo[1]);
        trainFinished = false;
        dragonGettingTrained = "";
        remainingTime = 0;
        // An empty array makes choseInfo[0] throw if FinishTrain runs again before another
        // training starts.
        choseInfo = new int[0];
        Destroy(spawnedDragon);
    }
}
