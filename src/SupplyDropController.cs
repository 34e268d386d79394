/*
 * Reward lists possible supply drop prizes. On any collision, the drop triggers "canClose" on its
 * first child's Animator, parents itself to the object it hit so it moves with it, and sets
 * arrived.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Reward
{
    public RewardType rewardType;
    public float amount; //Useful for food and gems
    public float min; //Useful for eggs
    public float max; //Useful for eggs
}

public class SupplyDropController : MonoBehaviour
{
    [HideInInspector] public bool arrived;
    public List<Reward> possibleRewards;

    void OnCollisionEnter(Collision collision)
    {
        if (transform.childCount != 0)
        {
            transform.GetChild(0).GetComponent<Animator>().SetTrigger("canClose");
        }
        transform.parent = collision.transform;
        arrived = true;
    }
}
