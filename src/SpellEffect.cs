/*
 * Runs a spell's effect after a SpellController has set it up. Start snapshots the defense dragons
 * for BlackHole and Hypernova, applies the one-time Hypernova blast and starts a timer for the
 * duration. FixedUpdate applies the ongoing effects: BlackHole drains and pulls nearby defense
 * dragons, and Rainbow heals nearby attacking dragons. Particle collisions apply Shrink to defense
 * dragons and Shield to attacking ones. When the timer ends, shrunk dragons are restored and
 * rainbow particles removed, then the object fades out or, for Wall, is replaced by a fractured
 * wall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class SpellEffect : MonoBehaviour
{
    /// <summary>
    /// Filled once in Start; defense dragons spawned later are neither pulled nor hit.
    /// </summary>
    List<MultiplayerDragon> allDefenseDragons = new List<MultiplayerDragon>();

    public SpellType spell;

    public float duration;

    //Black Hole
    public float attractionSpeed;
    public float damagePerSecond;

    //Shrink
    public float scale;
    public int damageReduction;
    /// <summary>
    /// Dragons already shrunk by this effect; checking membership keeps the damage and health cut
    /// from being applied twice.
    /// </summary>
    List<MultiplayerDragon> shrinkedDragons = new List<MultiplayerDragon>();
    public int healthReduction;

    //Rainbow
    public float healthPerSecond;
    public GameObject healingParticles;
    /// <summary>
    /// Once true, Rainbow healing stops, though the object lives on for two more seconds.
    /// </summary>
    bool effectFinished;

    //Shield
    public GameObject shieldParticles;
    public float shieldHealth;

    //Hypernova
    public float range;
    public float maxDamage;
    public float maxPush;

    //Wall
    public GameObject fracturedWall;

    void Start()
    {
        if (spell == SpellType.BlackHole || spell == SpellType.Hypernova)
        {
            allDefenseDragons = new List<MultiplayerDragon>();

            foreach (Transform dragon in MultiplayerManager.spawnedDefenseDragons)
            {
                allDefenseDragons.Add(dragon.GetComponent<MultiplayerDragon>());
            }
        }

        if (spell == SpellType.Hypernova)
        {
            foreach (MultiplayerDragon dragon in allDefenseDragons)
            {
                if (Vector3.Distance(transform.position, dragon.transform.position) <= range)
                {
                    float x = Vector3.Distance(transform.position, dragon.transform.position);
                    // Damage falls off linearly with distance as maxDamage × (1 − x / range): with
                    // maxDamage 100 and range 10, a dragon 4 units away loses 60 and one at the
                    // edge loses 0.
                    dragon.GetComponent<DragonIdentifier>().currentHealth -= (-(maxDamage / range) * x + maxDamage);

                    // The push uses the same falloff; the explosion center is 5 units along this
                    // effect's right axis from the dragon, with radius 20 and upward modifier 5.
                    dragon.GetComponent<Rigidbody>().AddExplosionForce(-(maxPush / range) * x + maxPush, dragon.GetComponent<Rigidbody>().position + transform.right * 5, 20, 5, ForceMode.Force);
                }
            }

            foreach(Transform building in MultiplayerManager.spawnedBuildings)
            {
                if(Vector3.Distance(transform.position, building.transform.position) <= range)
                {
                    // Buildings get the same falloff truncated to an int, so a loss of 59.8
                    // becomes 59.
                    building.GetComponent<MultiplayerBuilding>().currentHealth -= (int) (-(maxDamage / range) * Vector3.Distance(transform.position, building.transform.position)  + maxDamage);
                }
            }
        }

        StartCoroutine(DestroyCoroutine());
    }

    void FixedUpdate()
    {
        if (spell == SpellType.BlackHole)
        {
            Vector3 pos = new Vector3(transform.position.x, transform.position.y + 3, transform.position.z);

            foreach (MultiplayerDragon dragon in allDefenseDragons)
            {
                // The pull radius is fixed at 12, independent of any inspector setting. A dragon
                // killed and destroyed since Start is skipped.
                if (dragon != null && Vector3.Distance(transform.position, dragon.transform.position) <= 12)
                {
                    // Dividing by 1 / fixedDeltaTime spreads damagePerSecond over the physics
                    // steps: with a 0.02 s step and 10 per second, each step removes 0.2.
                    dragon.GetComponent<DragonIdentifier>().currentHealth -= damagePerSecond / (1 / Time.fixedDeltaTime);

                    Vector3 direction = (dragon.transform.position - pos).normalized;
                    // Inside FixedUpdate, Time.deltaTime equals the fixed step; the force points
                    // from the dragon toward a spot 3 units above the center.
                    dragon.GetComponent<Rigidbody>().AddForce(-direction * attractionSpeed * Time.deltaTime);
                }
            }
        }

        if (spell == SpellType.Rainbow && effectFinished == false)
        {
            foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
            {
                // A fixed healing radius of 15, applied only to attacking dragons in
                // spawnedMultiplayerDragons.
                if (Vector3.Distance(transform.position, dragon.transform.position) <= 15)
                {
                    dragon.GetComponent<DragonIdentifier>().currentHealth += healthPerSecond / (1 / Time.fixedDeltaTime);

                    // The named child marks a dragon that already shows the healing particles, so
                    // each dragon gets at most one.
                    if (dragon.Find("RainbowEssence") == null)
                    {
                        GameObject particle = Instantiate(healingParticles, dragon);
                        particle.transform.name = "RainbowEssence";
                    }
                }
                else
                {
                    if (dragon.Find("RainbowEssence") != null)
                    {
                        dragon.Find("RainbowEssence").GetComponent<ParticleSystem>().Stop();
                        // Emission stops first so existing particles fade before the child is
                        // destroyed 1.4 s later.
                        Destroy(dragon.Find("RainbowEssence").gameObject, 1.4f);
                    }
                }
            }
        }
    }

    void Update()
    {
        foreach(MultiplayerDragon dragon in shrinkedDragons)
        {
            if (dragon != null)
            {
                // Reapplied every frame, so the small scale holds against other scripts until
                // RemoveShrink replaces the list.
                dragon.transform.localScale = new Vector3(scale, scale, scale);
                dragon.shrinked = true;
            }
        }
    }

    void OnParticleCollision(GameObject other)
    {
        if (other.GetComponent<MultiplayerDragon>() != null)
        {
            if (spell == SpellType.Shrink)
            {
                if (other.GetComponent<MultiplayerDragon>().isADefenseDragon)
                {
                    if (shrinkedDragons.Contains(other.GetComponent<MultiplayerDragon>()) == false)
                    {
                        // damageReduction is the percent kept, not removed: damage 50 with 30
                        // becomes 15. healthReduction works the same way on current health.
                        other.GetComponent<DragonIdentifier>().damage = (int)((other.GetComponent<DragonIdentifier>().damage / 100f) * damageReduction);
                        other.GetComponent<DragonIdentifier>().currentHealth = ((other.GetComponent<DragonIdentifier>().currentHealth / 100) * healthReduction);

                        shrinkedDragons.Add(other.GetComponent<MultiplayerDragon>());
                    }
                }
            }

            if (spell == SpellType.Shield)
            {
                // Only attacking dragons get a shield, and an existing "Shield" child blocks a
                // second one.
                if (other.GetComponent<MultiplayerDragon>().isADefenseDragon == false)
                {
                    if (other.transform.Find("Shield") == null)
                    {
                        GameObject shield = Instantiate(shieldParticles, other.transform);

                        ParticleSystem.ShapeModule fireShape = shield.GetComponent<ParticleSystem>().shape;
                        // The particle shape follows the dragon's own mesh so the shield wraps its
                        // outline.
                        fireShape.mesh = other.GetComponent<MeshFilter>().mesh;

                        shield.transform.localPosition = new Vector3(0, .5f, 0);

                        shield.transform.name = "Shield";

                        MultiplayerDragon multiplayerDragon = other.GetComponent<MultiplayerDragon>();
                        multiplayerDragon.hasShield = true;
                        multiplayerDragon.shieldMaxHealth = shieldHealth;
                        multiplayerDragon.shieldHealth = shieldHealth;

                        GameObject shieldBar = Instantiate(GameObject.FindObjectOfType<MultiplayerManager>().shieldBarPrefab, other.transform);

                        shieldBar.transform.name = "ShieldBar";

                        // Added after the bar is created and named, because ShieldBarController's
                        // Start looks up the child "ShieldBar".
                        other.AddComponent<ShieldBarController>();
                    }
                }
            }
        }
    }

    IEnumerator DestroyCoroutine()
    {
        yield return new WaitForSeconds(duration);

        if (spell == SpellType.Shrink)
        {
            RemoveShrink();
        }

        if (spell == SpellType.Rainbow)
        {
            RemoveRainbowParticles();
        }

        // Non-wall effects stop emitting and are destroyed 2 s later so live particles can fade.
        if (spell != SpellType.Wall)
        {
            GetComponent<ParticleSystem>().Stop();
            Destroy(this.gameObject, 2);
        }
        else
        {
            GameObject wall = Instantiate(fracturedWall);
            wall.transform.position = transform.position;

            // The fractured wall explodes from 2.5 units below its center with force 750, throwing
            // pieces up and out.
            Vector3 explodePosition = new Vector3(wall.transform.position.x, wall.transform.position.y - 2.5f, wall.transform.position.z);
            wall.GetComponent<FracturedObject>().Explode(explodePosition, 750);
            Destroy(this.gameObject);
        }
    }

    void RemoveShrink()
    {
        foreach (MultiplayerDragon dragon in shrinkedDragons)
        {
            // Dragons with zero health or already destroyed are skipped. Restored dragons get
            // their original damage back, but their reduced health stays reduced.
            if (dragon != null && dragon.GetComponent<DragonIdentifier>().currentHealth != 0)
            {
                dragon.transform.position = new Vector3(dragon.transform.position.x, dragon.transform.position.y + dragon.GetComponent<Collider>().bounds.size.y / 2, dragon.transform.position.z);

                dragon.transform.localScale = new Vector3(1, 1, 1);

                dragon.GetComponent<DragonIdentifier>().damage = dragon.GetComponent<DragonIdentifier>().originalDamage;

                dragon.shrinked = false;

                shrinkedDragons = new List<MultiplayerDragon>();
            }
        }
    }

    void RemoveRainbowParticles()
    {
        // Only attacking dragons can carry the essence, the same set the healing loop covers.
        foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
        {
            if (dragon.Find("RainbowEssence") != null)
            {
                dragon.Find("RainbowEssence").GetComponent<ParticleSystem>().Stop();
                Destroy(dragon.Find("RainbowEssence").gameObject, 1.9f);
                effectFinished = true;
            }
        }
    }
}
