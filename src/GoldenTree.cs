/*
 * Turns an egg planted in a tree golden after a countdown, or shows the tree as a root obstacle.
 * Start either converts to root, or re-spawns the saved egg through GoldenTreeManager and
 * subtracts the offline time from remainingTime. FixedUpdate lowers remainingTime by 1 each
 * second. At zero it clears egg, sets eggGolden and swaps in the golden egg.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GoldenTreeSaves
{
    public string egg = "";
    public bool eggGolden;
    public bool isRoot;
    public float remainingTime;
    public DateTime lastTime;
}

public class GoldenTreeIdentifier : MonoBehaviour {

    public float durationOfGoldification;
    float timer = 1;

    public string egg = "";
    public Vector3 eggRelativePosition;
    public GameObject goldenEgg;

    public Mesh rootMesh;
    public Material rootMaterial;

    public bool eggGolden;
    public bool isRoot;
    public float remainingTime;
    public DateTime lastTime;

    GameObject spawnedEgg;

    void Start() {
        if (!isRoot)
        {
            if (egg != "")
            {
                spawnedEgg = FindObjectOfType<GoldenTreeManager>().SpawnEgg(egg, false);

                // A default lastTime means nothing was saved, so there is no offline deduction.
                if (lastTime != new DateTime())
                {
                    double secondsFromLastTime = Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds);
                    remainingTime -= (float)secondsFromLastTime;
                }
            }

            if (eggGolden)
            {
                GoldificateEgg();
            }
        }
        else
        {
            BecomeRoot();
        }
    }

    void FixedUpdate()
    {
        if (egg != "")
        {
            // remainingTime is in seconds. If offline catch-up made it negative, the egg turns
            // golden on the next physics step.
            if (remainingTime > 0)
            {
                timer -= Time.fixedDeltaTime;
                if (timer <= 0)
                {
                    remainingTime -= 1;
                    timer = 1;
                }
            }

            else
            {
                egg = "";
                eggGolden = true;
                GoldificateEgg();
            }
        }
    }

    public void GoldificateEgg()
    {
        // Removes the child at index 1, the one after the particle system that BecomeRoot treats
        // as child 0.
        if (transform.childCount > 1)
        {
            Destroy(transform.GetChild(1).gameObject);
        }
        GameObject spawnedGoldenEgg = Instantiate(goldenEgg, transform);
        if (spawnedEgg != null)
        {
            spawnedGoldenEgg.transform.localPosition = spawnedEgg.transform.localPosition;
            Destroy(spawnedEgg);
        }
        else
        {
            // With no spawned egg, as when a golden egg is restored on load, eggRelativePosition
            // places it.
            spawnedGoldenEgg.transform.localPosition = eggRelativePosition;
        }
    }

    public void BecomeRoot()
    {
        GetComponent<MeshFilter>().mesh = rootMesh;
        GetComponent<MeshRenderer>().material = rootMaterial;

        transform.GetChild(0).GetComponent<ParticleSystem>().Stop();

        transform.name = "GoldenObstacle";
        // A root tree turns into an obstacle named GoldenObstacle that costs 1000 to clear.
        gameObject.AddComponent<ObstacleCost>().cost = 1000;
    }
}
