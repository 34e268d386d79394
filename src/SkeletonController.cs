/*
 * Turns a dropped skeleton into an active attacking dragon once it lands on an object named
 * "Slot".
 */
using UnityEngine;

public class SkeletonController : MonoBehaviour
{
    bool collided;

    void OnCollisionEnter(Collision collision)
    {
        // The collided flag ensures the skeleton is registered only once.
        if(collision.transform.name == "Slot" && collided == false)
        {
            collided = true;

            GetComponent<Rigidbody>().velocity = Vector3.zero;

            MultiplayerManager.spawnedMultiplayerDragons.Add(transform);
            
            GetComponent<MultiplayerDragon>().canStartFindTarget = true;
        }
    }
}
