using System;
using UnityEngine;

[Serializable]
public class IsABuidingSaves
{
    public bool isBuilding;
    public int remainingTime;
    public DateTime lastTime;                   // The last time playing the game to work out the time difference
    public string notificationIdentifier;
}

// Building identifier script
public class IsABuilding : MonoBehaviour
{
    public int buildingTimeInMinutes;                   // GLOBAL VARIABLES
    public int firstBuildingTimeInMinutes;              // GLOBAL VARIABLES

    public bool isBuilding;                             // GLOBAL VARIABLES
    [HideInInspector]
    public int remainingTime;                           // GLOBAL VARIABLES

    public int sellValue;                               // GLOBAL VARIABLES

    [HideInInspector]
    public string notificationIdentifier = "none";

    float time = 60;                                    // GLOBAL VARIABLES
    float timer;                                        // GLOBAL VARIABLES

    public DateTime lastTime;                           // The last time playing the game to work out the time difference

    public Mesh scaffoldingMesh;                        // GLOBAL VARIABLES
    public Material scaffoldingMaterial;                // GLOBAL VARIABLES

    [Header("Habitat or Park only")]
    public Sprite icon;                                 // Icon for habitat

    // Start function
    void Start()
    {
        timer = time;
        if (isBuilding)
        {
            // Work out the remaining time
            int minuteDelta = Mathf.FloorToInt(Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalMinutes));
            remainingTime -= minuteDelta;

            SetScaffolding();
        }
    }

    // Fixed update function
    void FixedUpdate()
    {
        // Finishing happens before the countdown, so a build that ran out offline finishes on the
        // first tick.
        if(isBuilding && remainingTime <= 0)
        {
            isBuilding = false;
            FinishedBuilding();
        }

        if (isBuilding)
        {
            // The timer runs 60 seconds per step, so remainingTime goes down by one minute at a
            // time.
            timer -= Time.fixedDeltaTime;

            if (timer <= 0)
            {
                remainingTime--;
                timer = time;
            }
        }
    }

    // Set the scaffolding
    public void SetScaffolding()
    {
        // These tags keep their children active and only hide child meshes. Other buildings hide
        // all children and their own MeshRenderer.
        if (transform.tag != "SpellFactory" && transform.tag != "ResearchFacility" && transform.tag != "VendingMachine")
        {
            // Disable the dragon child and disable the mesh renderer
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
            gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
        else
        {
            foreach (Transform child in transform)
            {
                if (child.GetComponent<MeshRenderer>() != null)
                    child.gameObject.GetComponent<MeshRenderer>().enabled = false;
            }
        }

        // Spawn a gameobject with the mesh in it. (Make it child)
        GameObject scaffolding = new GameObject("Scaffolding") { transform = { parent = transform } };
        scaffolding.AddComponent<MeshFilter>().mesh = scaffoldingMesh;
        scaffolding.AddComponent<MeshRenderer>().material = scaffoldingMaterial;
        scaffolding.transform.position = transform.position;

        // Get the selected dragon builder to build the thing (the dragon that is set to active. IMPORTANT!!!)
        GameObject dragonHolder = new GameObject("BuilderDragon");
        dragonHolder.transform.parent = transform;
        dragonHolder.transform.position = new Vector3(transform.position.x, dragonHolder.transform.position.y, transform.position.z);
        // The builder dragon is the prefab at the manager's current selected index.
        GameObject dragon = Instantiate(FindObjectOfType<BuilderDragonsManager>().builderDragons[FindObjectOfType<BuilderDragonsManager>().selected].prefab);
        dragon.transform.name = "Dragon";
        dragon.transform.parent = dragonHolder.transform;
        dragon.transform.position = new Vector3(transform.position.x, dragon.transform.position.y, transform.position.z);
    }

    // When building is finished
    public void FinishedBuilding()
    {
        // This relies on the "Scaffolding" and "BuilderDragon" objects from SetScaffolding. If
        // they are missing, Find returns null and this throws.
        Destroy(transform.Find("Scaffolding").gameObject);
        Destroy(transform.Find("BuilderDragon").gameObject);


        if (transform.tag != "SpellFactory" && transform.tag != "ResearchFacility" && transform.tag != "VendingMachine")
        {
            // Un-hide he childs
            foreach (Transform child in transform)
            {
                // DragonsBook is left inactive here, because TrainingCampIdentifier controls
                // whether it is shown.
                if(child.transform.name != "DragonsBook")
                    child.gameObject.SetActive(true);
            }

            // Un-hide the mesh renderer and object
            gameObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            foreach (Transform child in transform)
            {
                if (child.GetComponent<MeshRenderer>() != null)
                    child.gameObject.GetComponent<MeshRenderer>().enabled = true;
            }
        }
    }
}
