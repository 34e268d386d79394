using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Save file variables
[Serializable]
public class SupplyDropPlatformSaves
{
    public DateTime lastTime;
    public string currentSupplyDrop = "";
    public List<SerializableSupplyDrop> inventorySupplyDrops = new List<SerializableSupplyDrop>();
}


// Class that represents an item inside the shop
[Serializable]
public class SupplyDrop : ICloneable
{
    public string name;
    public int cost;
    public GameObject prefab;

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}

[Serializable]
public class SerializableSupplyDrop
{
    public string name;
}


public class SupplyDropPlatformIdentifier : MonoBehaviour
{
    // All the supply drops that are for purchase
    public List<SupplyDrop> allSupplyDrops = new List<SupplyDrop>();


    // Variables
    public List<SerializableSupplyDrop> inventorySupplyDrops = new List<SerializableSupplyDrop>();
    public string currentSupplyDrop = "";



    public DateTime lastTime;


    // The parachute gameobject
    public GameObject parachute;

    // How much transform is the supplydrop relative to the parachute
    public Vector3 parachuteOffset;

    // Time between deploy the supply drop and passes from parachute to rigid body
    public float deployTime;

    // Spawned supply drop identifier
    GameObject spawnedSupplyDrop;

    // Spawned parachute
    GameObject spawnedParachute;

    // Randomize the supply drops chances
    [SerializeField] public AnimationCurve randomCurve;


    [HideInInspector] public bool ordered;


    void Start()
    {
        if (lastTime != DateTime.MinValue)
        {
            // An absence of at least 24 hours, measured either way, grants one free Common Supply
            // Drop. Only one is granted however long the absence was.
            if (Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalHours) >= 24)
            {
                BuySupplyDrops("Common Supply Drop", true);
                NotificationManager.SendNotification("Supply Drop Platform", "There is a new free supply drop awaiting for you ☁️", DateTime.UtcNow.AddHours(24));
            }
        }
        
        if (currentSupplyDrop != "")
        {
            InstantiateSupplyDrop(currentSupplyDrop);
        }
    }

    public bool BuySupplyDrops(string name, bool isAGift)
    {
        foreach (SupplyDrop supplyDrop in allSupplyDrops)
        {
            if(supplyDrop.name == name)
            {
                // A gift skips the gem check and is never charged.
                if (Money.MoneyManager.HasCustomMoney("Gems", supplyDrop.cost) || isAGift)
                {
                    if (!isAGift)
                    {
                        Money.MoneyManager.RemoveCustomMoney("Gems", supplyDrop.cost);
                        Money.MoneyManager.SaveCustomMoney("Gems");
                    }


                    SerializableSupplyDrop serializableSupplyDrop = new SerializableSupplyDrop();
                    serializableSupplyDrop.name = supplyDrop.name;
                    inventorySupplyDrops.Add(serializableSupplyDrop);
                    if (!isAGift)
                    {
                        FindObjectOfType<FloatingText>().Create (name + " bought");
                    }
                    return true;
                }
                else
                {
                    // This is reached only when the name matches but the gems are too few. An
                    // unknown name returns false without any message.
                    FindObjectOfType<FloatingText>().Create ("Not enough gems");
                    return false;
                }
            }
        }
        return false;
    }

    // Spawn a supply drop
    public bool SpawnSupplyDrop(string name)
    {
        // Only one drop can be on the platform at a time, and currentSupplyDrop marks the occupied
        // slot.
        if (currentSupplyDrop == "")
        {
            foreach (SupplyDrop supplyDrop in allSupplyDrops)
            {
                if (supplyDrop.name == name)
                {
                    // Instantiate the supply drop and the parachute
                    spawnedSupplyDrop = Instantiate(supplyDrop.prefab);
                    // The drop starts at height 60, with a fixed offset from the platform.
                    spawnedSupplyDrop.transform.position = new Vector3(transform.position.x - .75f, 60, transform.position.z + .5f);
                    spawnedSupplyDrop.transform.name = "SupplyDrop";
                    spawnedSupplyDrop.transform.parent = transform;


                    // Remove the supply drop from the inventory
                    SerializableSupplyDrop serializableSupplyDrop = null;
                    foreach (SerializableSupplyDrop serSupplyDrop in inventorySupplyDrops)
                    {
                        if(serSupplyDrop.name == name)
                        {
                            serializableSupplyDrop = serSupplyDrop;
                            break;
                        }
                    }

                    // This removes the first inventory entry with the same name. If none exists,
                    // Remove(null) changes nothing.
                    inventorySupplyDrops.Remove(serializableSupplyDrop);


                    // Close the animation
                    GameObject.Find("SupplyDropCanvas").GetComponent<CanvasAnimator>().Close();

                    spawnedParachute = Instantiate(parachute);
                    spawnedParachute.transform.parent = spawnedSupplyDrop.transform;
                    spawnedParachute.transform.localPosition = parachuteOffset;


                    // Start the timer to pass the parachute to rigidbody
                    StartCoroutine(DeployCoroutine());


                    // Tell the system that theres a supply drop
                    currentSupplyDrop = name;

                    ordered = true;

                    FindObjectOfType<FloatingText>().Create("Supply Drop deployed");

                    PlayGamesManager.IncrementAchievement("ACHIEVEMENT_ID_SUPPLY_HUNTER");

                    // The comparison uses the exact name string "Builder Supply Drop".
                    if(supplyDrop.name == "Builder Supply Drop")
                    {
                        PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_BUILDER_DROP_COLLECTOR");
                    }

                    return true;
                }
            }
        }
        else
        {
            FindObjectOfType<FloatingText>().Create("Deploy space full");
        }

        return false;
    }

    // Place the supply drop already landed on the platform
    public void InstantiateSupplyDrop(string name)
    {
        foreach (SupplyDrop supplyDrop in allSupplyDrops)
        {
            if (supplyDrop.name == name)
            {
                // Instantiate the supply drop
                spawnedSupplyDrop = Instantiate(supplyDrop.prefab);
                spawnedSupplyDrop.transform.parent = transform;
                // This is a fixed resting spot relative to the platform, used for a drop that has
                // already landed.
                spawnedSupplyDrop.transform.localPosition = new Vector3(.75f, -2.5f, -.5f);
                spawnedSupplyDrop.transform.name = "SupplyDrop";

                ordered = true;
            }
        }
    }

    // One-Shot corountine
    IEnumerator DeployCoroutine()
    {
        yield return new WaitForSeconds(deployTime);


        // Put the supply drop with full gravity (pass the parachute mode to rigidbody mode)
        spawnedSupplyDrop.GetComponent<Rigidbody>().drag = 3;

        spawnedParachute.GetComponent<Animator>().SetTrigger("canOpen");
    }

    // Returns a random slightly weighted value
    public float CurveWeightedRandom()
    {
        // A uniform value in 0 to 1 is passed through the curve, so the curve's shape sets the
        // weighting.
        return randomCurve.Evaluate(UnityEngine.Random.value);
    }
}
