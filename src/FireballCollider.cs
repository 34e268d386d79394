using UnityEngine;

/// <summary>
/// Spawner sets damage. Any trigger except another spell stops the flame, detaches it and destroys
/// the fireball after 0.5 s.
/// </summary>
public class FireballCollider : MonoBehaviour
{
    [HideInInspector]
    public float damage;

    private void OnTriggerEnter(Collider other)
    {
        //Deal damage when colliding with an opponent dragon
        if (other.GetComponent<DragonIdentifier>() != null && other.GetComponent<MultiplayerDragon>().isADefenseDragon)
        {
            other.GetComponent<DragonIdentifier>().currentHealth -= damage;
        }

        //Deal damage when colliding with an opponent castle
        if (other.GetComponent<MultiplayerBuilding>() != null)
        {
            // Building health is an int, so damage is truncated: 12.9 deals 12.
            other.GetComponent<MultiplayerBuilding>().currentHealth -= (int)damage;
        }

        //Check if it collided with another fireball
        if (other.GetComponent<SpellController>() == null)
        {
            transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
            Destroy(transform.GetChild(0).gameObject, 3f);

            // Detached, the flame outlives its parent and is destroyed by its own 3-second timer.
            transform.DetachChildren();
            // Spent: it hits nothing more (its flame is detached) in the half second before it goes.
            GetComponent<Collider>().enabled = false;
            Destroy(gameObject, 0.5f);
        }
    }
}
