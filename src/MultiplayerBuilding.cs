/*
 * Tracks a building's health and replaces the building with an exploding fractured copy once that
 * health reaches zero. Other components lower currentHealth directly. Update checks each frame
 * and, when canBeDestroyed is set and health is zero or less, spawns the effects, unregisters the
 * building from MultiplayerManager's static list, counts it as destroyed, and destroys it. With
 * canBeDestroyed false, the building stays in place at any health.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerBuilding : MonoBehaviour
{
    public bool canBeDestroyed = true;
    public int maxHealth;

    [HideInInspector]
    public int currentHealth;

    public GameObject explosionParticlesPrefab;
    public GameObject fracturedBuilding;

    MultiplayerManager multiplayerManager;

    void Start ()
    {
        currentHealth = maxHealth;
        multiplayerManager = FindObjectOfType<MultiplayerManager>();

        // Castle health changes depending on the level
        if (transform.tag == "BattleHall")
        {
            // Replaces maxHealth for BattleHall-tagged buildings: level 0 gives 200, level 3 gives
            // 200 + 3 * 200 = 800.
            currentHealth = 200 + FindObjectOfType<LevelsManager>().level * 200;
        }
    }

    private void Update()
    {
        //Destroy itself when its health is 0 and can be
        if (canBeDestroyed && currentHealth <= 0)
        {
            Destroy(Instantiate(explosionParticlesPrefab, transform.position, Quaternion.identity), 5f);

            GameObject tempFrac = Instantiate(fracturedBuilding);
            tempFrac.transform.position = transform.position;

            // The explosion point sits 2.5 units below the fracture's position; the object named
            // Hall uses 2.5 above instead.
            Vector3 extraPosition = new Vector3(tempFrac.transform.position.x, tempFrac.transform.position.y - 2.5f, tempFrac.transform.position.z);
            if(transform.name == "Hall")
            {
                extraPosition = new Vector3(tempFrac.transform.position.x, tempFrac.transform.position.y + 2.5f, tempFrac.transform.position.z);
            }
            tempFrac.GetComponent<FracturedObject>().Explode(extraPosition, 750);

            //Delete itself from the list of spawned game objects
            MultiplayerManager.spawnedBuildings.RemoveAll(item => item == null);
            MultiplayerManager.spawnedBuildings.Remove(transform);

            //Play an explosion effect
            FindObjectOfType<SoundsManager>().PlayEffect("explosion");

            MultiplayerManager.destroyedBuildings++;

            Destroy(gameObject);
        }
    }
}
