/*
 * Applies a projectile's hit to buildings and dragons, then deactivates the projectile instead of
 * destroying it. Outside the training zone a hit damages a building when the shooter attacks, or a
 * dragon on the other side, and heals an allied dragon when the shooter is a healer. Inside the
 * training zone, contact with anything other than the shooter, bullets or dragons ends the shot
 * without damage. DestroyThis stops the shooter's coroutine and parks any particle child, and
 * DeactiveCoroutine puts things back after 1.25 seconds and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletController : MonoBehaviour
{
    public int damage;
    public GameObject shooter;
    /// <summary>
    /// Stopped on the shooter's MultiplayerDragon in DestroyThis, so it must be the enumerator that
    /// was started there.
    /// </summary>
    public IEnumerator shooterCoroutine;
    /// <summary>
    /// Saved in DestroyThis so the particle child can return to the same offset afterwards.
    /// </summary>
    Vector3 originalChildLocalPosition;
    public bool isThrow;

    private void OnTriggerEnter(Collider other)
    {
        if (TrainingZoneManager.isInTrainingZone == false)
        {
            MultiplayerBuilding otherBuilding = other.GetComponent<MultiplayerBuilding>();
            DragonIdentifier otherDragon = other.GetComponent<DragonIdentifier>();
            // && binds tighter than ||, so this reads: a building hit by an attacking dragon's
            // bullet, or a dragon other than the shooter whose defense flag differs from the
            // shooter's.
            if (otherBuilding != null && (shooter.GetComponent<MultiplayerDragon>().isADefenseDragon == false) || (otherDragon != null && shooter != other.transform.gameObject && otherDragon.GetComponent<MultiplayerDragon>().isADefenseDragon != shooter.GetComponent<MultiplayerDragon>().isADefenseDragon))
            {
                if (otherBuilding != null)
                {
                    otherBuilding.currentHealth -= damage;
                }
                if (otherDragon != null)
                {
                    otherDragon.currentHealth -= damage;
                }
                DestroyThis();
            }
            // A bullet with no child that touches a Slot-tagged object also ends the shot.
            if (gameObject.transform.childCount == 0 && other.transform.tag == "Slot")
            {
                DestroyThis();
            }
            if (otherDragon != null)
            {
                // A healer's bullet adds its damage to an ally's health instead of subtracting it.
                if (shooter.GetComponent<DragonIdentifier>().attackType == AttackType.Healer && otherDragon.gameObject != shooter && shooter.GetComponent<MultiplayerDragon>().isADefenseDragon == otherDragon.GetComponent<MultiplayerDragon>().isADefenseDragon)
                {
                    otherDragon.currentHealth += damage;
                    DestroyThis();
                }
                // A dragon on layer 10 ends the shot; contact with any other dragon returns with
                // the bullet still flying.
                if (other.transform.gameObject.layer == 10)
                {
                    DestroyThis();
                    return;
                }
                else
                {
                    return;
                }
            }
        }
        else
        {
            // Names decide here: anything but the shooter whose name contains neither Bullet nor
            // Dragon stops the bullet.
            if (other.transform.gameObject != shooter && other.transform.name.Contains("Bullet") == false && other.transform.name.Contains("Dragon") == false)
            {
                DestroyThis();
            }
        }
    }
    void DestroyThis()
    {
        shooter.GetComponent<MultiplayerDragon>().StopCoroutine(shooterCoroutine);
        Transform childBullet = null;
        // A particle child is stopped and detached at its world position so its remaining
        // particles can fade, while the parent is moved to the origin and halted.
        if (gameObject.transform.childCount > 0 && gameObject.transform.GetChild(0).GetComponent<ParticleSystem>() != null)
        {
            gameObject.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
            childBullet = gameObject.transform.GetChild(0);
            originalChildLocalPosition = childBullet.localPosition;
            gameObject.transform.DetachChildren();
            gameObject.transform.position = Vector3.zero;
            gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        // Thrown objects become a solid collider on layer 13; the coroutine restores trigger mode
        // and layer 0 only when there was no particle child.
        if(isThrow == true)
        {
            GetComponent<Collider>().isTrigger = false;
            gameObject.layer = 13;
        }
        StartCoroutine(DeactiveCoroutine(childBullet));
    }
    IEnumerator DeactiveCoroutine(Transform child)
    {
        // After the wait, either the particle child is reattached and restarted, or the collider,
        // layer and velocities are reset; the object is deactivated in both cases.
        yield return new WaitForSeconds(1.25f);
        if (child != null)
        {
            // Reparenting and then setting localPosition puts the child back at the offset saved
            // in DestroyThis.
            child.position = Vector3.zero;
            child.parent = transform;
            child.localPosition = originalChildLocalPosition;
            child.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            GetComponent<Collider>().isTrigger = true;
            gameObject.layer = 0;
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
        gameObject.SetActive(false);
    }
}
