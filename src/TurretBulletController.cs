/*
 * Applies one turret's damage to a building's or dragon's health when a bullet particle first
 * collides. It then stops the particle system and destroys the bullet one second later.
 */
using UnityEngine;

public class TurretBulletController : MonoBehaviour
{
    public TurretController turret;
    private bool alreadyCollided;

    private void OnParticleCollision(GameObject other)
    {
        if (!alreadyCollided)
        {
            if (other.GetComponent<MultiplayerBuilding>() != null)
            {
                other.GetComponent<MultiplayerBuilding>().currentHealth -= turret.damage;
            }
            if (other.GetComponent<MultiplayerDragon>() != null)
            {
                other.GetComponent<DragonIdentifier>().currentHealth -= turret.damage;
            }
        }
        GetComponent<ParticleSystem>().Stop();
        // Later collision callbacks during that second still stop and reschedule destruction, but
        // they skip the damage.
        alreadyCollided = true;
        Destroy(gameObject, 1f);
    }
}
