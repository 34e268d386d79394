using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class ResearchFacilitySaves
{
    public float remainingTime;
    public Research selectedResearch;
    public DateTime lastTime;
}

// Research information class
[Serializable]
public class Research
{
    public string name;                                         // Actual name of the research (REQUIRED) must be the same as the raw image on the ui named after itself
    public float researchTime;                                  // How much time the research takes in minutes
    public string[] requirements;                               // Name of all the requirements needed to research it

    public string[] rewards;                                    // Names of the gameobjects that has a is a building component called unlocked building set to false (where the component is located on)
}

// Research facility identifier
public class ResearchFacilityIdentfier : MonoBehaviour
{
    public List<Research> allResearches = new List<Research>();    // All the research that has to do with this researh facility
    public float remainingTime = 1;                                 // Remaining time of the research that is being researched within this research facility
    public Research selectedResearch = new Research { name = "" };  // Current research that is being researched within this research facility
    public GameObject teslaParticles;                               // Instantiated variable of the particles when something is researching

    public DateTime lastTime = DateTime.UtcNow;                     // The last time playing the game to work out the time difference

    public bool onAnimation;                                        // To identify if a dragon has place the rune stone
    float time = 1;
    float timer;

    // Start function
    void Start()
    {
        // An empty name means no research is running.
        if(selectedResearch.name != "")
        {
             SpawnTeslaParticles();
            
        
            // Each whole second spent offline takes one second off the remaining time. A partial
            // second still counts as one loop pass.
            double seconds = Math.Abs((lastTime - DateTime.UtcNow).TotalSeconds);
            for (int i = 0; i < seconds; i++)
            {
                remainingTime--;
            }

            if (remainingTime <= 0)
            {
                CompleteResearch();
            }
        }
    }

    // Fixed update function
    void FixedUpdate()
    {
        if(selectedResearch.name != "")
        {
            // The timer counts up to one second, then takes one second off the remaining time.
            if (timer < time)
            {
                timer += Time.fixedDeltaTime;
            }
            else
            {
                remainingTime--;
                timer = 0;
            }

            if (remainingTime <= 0)
            {
                CompleteResearch();
            }
        }
    }

    // Start research function
    void StartResearch(string research)
    {
        // The research name must match an entry in allResearches. If none matches, indexing the
        // empty list throws.
        selectedResearch = allResearches.Where(x => x.name == research).ToList()[0];
        // researchTime is given in minutes and remainingTime in seconds. For example, 2 minutes
        // gives 120 seconds.
        remainingTime = selectedResearch.researchTime * 60;
        GetComponent<IsABuilding>().notificationIdentifier = NotificationManager.SendNotification("Research Facility", "Research complete ⚡", DateTime.UtcNow.AddSeconds(remainingTime));
    }

    // Function to complete the research function
    void CompleteResearch()
    {
        // The finished research is stored in PlayerPrefs under "Research" followed by its name.
        PlayerPrefs.SetInt("Research" + selectedResearch.name, 1);
        FindObjectOfType<ResearchManager>().Unlock(selectedResearch);
        selectedResearch = new Research { name = "" };
        remainingTime = 0;

        // The particles are looked up by the name "Tesla", which SpawnTeslaParticles sets.
        transform.Find("Tesla").GetComponent<ParticleSystem>().Stop();
        Destroy(transform.Find("Tesla").gameObject);
    }

    // On trigger enter function
    private void OnTriggerEnter(Collider other)
    {
        // If the player puts down a research item, start the research
        if (other.transform.name.Contains("Research") && onAnimation)
        {
            SpawnTeslaParticles();

            // The object name with "Research" removed must equal a research name.
            StartResearch(other.transform.name.Replace("Research", ""));
            All.soundsManager.PlayEffect("research");
            onAnimation = false;
        }
    }

    // Function to spawn research particles
    void SpawnTeslaParticles()
    {
        GameObject intatiatedParticles = Instantiate(teslaParticles);
        intatiatedParticles.transform.parent = transform;
        intatiatedParticles.transform.name = "Tesla";
        // The world position from Instantiate is reused as the local offset, since the object is
        // placed at the prefab's own position first.
        intatiatedParticles.transform.localPosition = intatiatedParticles.transform.position;
        intatiatedParticles.transform.localRotation = new Quaternion(0, 0, 0, 1);
    }
}
