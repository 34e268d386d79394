/*
 * Handles a falling supply box. After deployTime it slows its fall and triggers its opening
 * animation. On collision it spawns the donated dragon below itself, shatters into fragments and
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class SupplyBoxController : MonoBehaviour
{
    public GameObject fracturedSupplyBoxPrefab;

    public float deployTime;

    void Start()
    {
        StartCoroutine(DeployCoroutine());
    }

    void OnCollisionEnter(Collision collision)
    {
        // The dragon type is chosen by matching identificationName to the "DonatedDragon"
        // preference; [0] throws if no type matches.
        Dragon dragon = FindObjectOfType<DragonsPlacement>().allDragonsType.Where(dragonType => dragonType.identificationName == PlayerPrefs.GetString("DonatedDragon")).ToList()[0];

        // Spawned 5 units below the box's center.
        FindObjectOfType<BuildingMenu>().SpawnMultiplayerDragon(dragon, new Vector3(transform.position.x, transform.position.y - 5, transform.position.z), true);

        GameObject brokenParticle = Instantiate(fracturedSupplyBoxPrefab, transform.position, Quaternion.identity);
        brokenParticle.GetComponent<FracturedObject>().Explode(new Vector3(transform.position.x, transform.position.y, transform.position.z), 200.0f);

        All.soundsManager.PlayEffect("box");

        Destroy(this.gameObject);
    }

    IEnumerator DeployCoroutine()
    {
        yield return new WaitForSeconds(deployTime);

        // A drag of 3 slows the descent once the box has deployed.
        GetComponent<Rigidbody>().drag = 3;

        transform.GetChild(0).GetComponent<Animator>().SetTrigger("canOpen");
    }
}
