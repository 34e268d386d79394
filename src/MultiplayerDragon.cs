/*
 * Drives one dragon in a multiplayer battle, either as an attacker or as a defender. It picks the
 * nearest valid target from MultiplayerManager's static lists, walks or teleports toward it, then
 * attacks in a coroutine chain that reschedules itself. Each frame Update moves and turns the
 * dragon, starts at most one attack chain per engagement, drops a target whose health has run out,
 * and handles death, the health cap and shield absorption. Behaviour is switched by ';'-separated
 * tags from DragonIdentifier.specialTag, so SetTags must run before any HasTag call. Ranged
 * dragons fire bullets from a pool that grows on demand, and turret dragons place a turret instead
 * of firing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MultiplayerDragon : MonoBehaviour
{
    /// <summary>
    /// Fetched in Start; Update, the attack coroutines and the tag helpers all read and change it.
    /// </summary>
    private DragonIdentifier identifier;
    private MultiplayerManager multiplayerManager;
    /// <summary>
    /// When false, Update skips all movement, targeting and attack starts, and Start looks for no
    /// first target; an electric gate sets it false.
    /// </summary>
    public bool canStartFindTarget = true;

    public bool isADefenseDragon;

    public Transform target;

    /// <summary>
    /// Waypoints used when the target lies across the x split tested in FindTarget. While the list
    /// is non-empty they replace the target for movement, index 0 first, then index 1.
    /// </summary>
    public List <Transform> multiTarget = new List<Transform>();

    /// <summary>
    /// Set once multiTarget[0] is reached, which switches FollowMultiTarget to multiTarget[1].
    /// </summary>
    private bool targetPassed;
    private bool secondTargetPassed;

    /// <summary>
    /// True once the dragon is in range or teleporting; the attack coroutines queue their next run
    /// only while it stays true.
    /// </summary>
    private bool canAttack;
    /// <summary>
    /// Set when a teleport begins; while set, Update never walks toward the target and treats it as
    /// in range. Cleared when the target dies or is lost, and on death.
    /// </summary>
    private bool teleported;
    /// <summary>
    /// Stops a second attack chain or turret from starting in the same engagement; reset only when
    /// Update has no usable target, or on death.
    /// </summary>
    private bool coroutineStarted;
    /// <summary>
    /// Set while a defense dragon overlaps a building trigger; other holds that building's
    /// collider, which Update watches.
    /// </summary>
    private bool triggered;
    private Collider other;

    public bool dead;
    private bool isSpinning;
    /// <summary>
    /// Frames spun so far; a spin ends at 120.
    /// </summary>
    private int spinAmount;

    /// <summary>
    /// Snapshot of MultiplayerManager.destroyedBuildings taken by FindTarget; a change lets a
    /// defense dragon rebuild its candidate list.
    /// </summary>
    private int destroyedBuildings;

    /// <summary>
    /// Copy of the manager's attacker list from the last defense FindTarget; only its Count is
    /// compared.
    /// </summary>
    private List<Transform> spawnedMultiplayerDragons = new List<Transform>();

    public int damageBoostAmount;
    public int speedBoostAmount;

    public bool gotBoosted;

    private string[] tags;

    private GameObject teleportParticlesPrefab;
    [HideInInspector] public bool shrinked;

    /// <summary>
    /// Bullets built up front; portal dragons build 2.
    /// </summary>
    private int pooledBulletsAmount = 3;
    public List<GameObject> pooledBullets;
    /// <summary>
    /// Parent object of the current bullet pool, created outside the dragon's hierarchy.
    /// </summary>
    [HideInInspector] public GameObject pool;
    /// <summary>
    /// False only until this dragon builds its first bullet, then true for good.
    /// </summary>
    private bool orangeBullet;
    private int portalType;

    public bool hasShield;
    public float shieldMaxHealth;
    public float shieldHealth;

    /// <summary>
    /// Health seen at the end of the previous Update, used to measure this frame's damage for the
    /// shield.
    /// </summary>
    private float lastHealth;

    void Start()
    {
        // Order matters: identifier and tags must exist before any HasTag call, and the manager
        // must be found before FindTarget and the health bar use it.
        identifier = GetComponent<DragonIdentifier>();
        SetTags();
        // A portal dragon's two bullets differ: the first carries its own particles, the second
        // the prefab chosen in InstantiateBullet.
        if (HasTag("Portal"))
            pooledBulletsAmount = 2;
        // Turret dragons use bulletParticles as the turret prefab, so they get no bullet pool.
        if (identifier.bulletParticles != null && !HasTag("Turret"))
            SpawnPooledBullets();
        float YBound = 0;
        // A tag "YBound(6)" sets the box collider's height to 6 and keeps its x and z size.
        if (HasTag("YBound", out YBound))
        {
            var l_boxCollider = GetComponent<BoxCollider>();
            l_boxCollider.size = new Vector3(l_boxCollider.size.x, YBound, l_boxCollider.size.z);
        }
        if (HasTag("Teleport"))
            teleportParticlesPrefab = FindObjectOfType<All>().staticPrefabs[0];
        multiplayerManager = FindObjectOfType<MultiplayerManager>();
        if (canStartFindTarget)
            FindTarget();
        Instantiate(multiplayerManager.healthBarPrefab, transform).transform.name = "HealthBar";
        gameObject.AddComponent<HealthBarController>();
    }

    private void SpawnPooledBullets()
    {
        // A new list and a new parent are made on every call, so a second call replaces the pool
        // instead of adding to it; the old parent is not destroyed here.
        pooledBullets = new List<GameObject>();
        GameObject l_pool = new GameObject("Pooled Bullets for " + transform.name);
        pool = l_pool;
        for (int i = 0; i < pooledBulletsAmount; i++)
        {
            var l_bullet = InstantiateBullet(l_pool.transform);
            l_bullet.SetActive(false);
            pooledBullets.Add(l_bullet);
        }
    }

    /// <summary>
    /// Builds one bullet under parent. Throw dragons get a clone of bulletParticles that gravity
    /// acts on; the others get an empty carrier with a 4x5x4 trigger box and the particles as a
    /// child.
    /// </summary>
    private GameObject InstantiateBullet(Transform parent)
    {
        GameObject l_bullet = null;
        if (HasTag("Throw"))
        {
            l_bullet = Instantiate(identifier.bulletParticles);
            l_bullet.transform.name = "Bullet";
            l_bullet.transform.parent = parent;
            l_bullet.AddComponent<Rigidbody>().useGravity = true;
            l_bullet.AddComponent<BoxCollider>().isTrigger = true;
            l_bullet.AddComponent<BulletController>();
            l_bullet.GetComponent<BulletController>().isThrow = true;
            if (HasTag("PhysicBullet"))
                l_bullet.AddComponent<PhysicBulletController>();
        }
        else
        {
            l_bullet = new GameObject();
            l_bullet.transform.name = "Bullet";
            l_bullet.transform.parent = parent;
            l_bullet.AddComponent<Rigidbody>().useGravity = false;
            l_bullet.AddComponent<BoxCollider>().isTrigger = true;
            l_bullet.GetComponent<BoxCollider>().size = new Vector3(4, 5, 4);
            l_bullet.AddComponent<BulletController>();
            GameObject l_bulletParticle = null;
            // orangeBullet is false only for the first bullet this dragon ever builds, so a portal
            // dragon's first bullet carries its own particles, and every later one, including pool
            // growth and pools rebuilt by the master ability, uses staticPrefabs[1].
            if (HasTag("Portal") && orangeBullet)
            {
                l_bulletParticle = Instantiate(FindObjectOfType<All>().staticPrefabs[1], l_bullet.transform);
            }
            else
            {
                l_bulletParticle = Instantiate(identifier.bulletParticles, l_bullet.transform);
            }
            // When the particle child has no ParticleSystem, this turns the dragon itself, not the
            // bullet, toward the target in the XZ plane and keeps right.y.
            if (!l_bulletParticle.GetComponent<ParticleSystem>())
            {
                float x = target.position.x - l_bulletParticle.transform.position.x;
                float z = target.position.z - l_bulletParticle.transform.position.z;
                transform.right = new Vector3(x, l_bulletParticle.transform.right.y, z).normalized;
            }
        }
        orangeBullet = true;
        return l_bullet;
    }

    /// <summary>
    /// Returns the first inactive bullet. When all of them are in flight it builds one more and
    /// keeps it, so the pool only grows.
    /// </summary>
    private GameObject GetPooledBullet()
    {
        foreach (GameObject l_bullet in pooledBullets)
            if (!l_bullet.activeInHierarchy)
                return l_bullet;
        GameObject l_newBullet = InstantiateBullet(pool.transform);
        pooledBullets.Add(l_newBullet);
        return l_newBullet;
    }

    void Update()
    {
        // !other turns true once the remembered building collider has been destroyed; the dragon
        // then turns solid again and falls under gravity.
        if (triggered && !other)
        {
            GetComponent<Collider>().isTrigger = false;
            GetComponent<Rigidbody>().useGravity = true;
            triggered = false;
        }

        if (canStartFindTarget && !dead)
        {
            if (multiTarget.Count == 0)
            {
                // A target whose MeshRenderer is disabled counts as lost, like a null one. A dead
                // dragon target leaves the dragon idle this frame, and the health check below
                // clears it.
                if (target != null && target.GetComponent<MeshRenderer>().enabled == true)
                {
                    if (target.GetComponent<MultiplayerDragon>() == null || (target.GetComponent<MultiplayerDragon>() != null && target.GetComponent<MultiplayerDragon>().dead == false))
                    {

                        // Faces the target in the XZ plane only and keeps the current right.y.
                        if (!isSpinning)
                        {
                            float x = target.position.x - transform.position.x;
                            float z = target.position.z - transform.position.z;
                            transform.right = new Vector3(x, transform.right.y, z).normalized;
                        }
                        else
                        {
                            // A spin runs 120 frames and turns by transform.up * 3 each frame,
                            // which makes 120 × 3 = 360 degrees when up is the world up.
                            if (spinAmount < 120)
                            {
                                transform.Rotate(transform.up * 3);
                                spinAmount += 1;
                            }
                            else
                            {
                                isSpinning = false;
                                spinAmount = 0;
                            }
                        }

                        // A defense dragon drops its DragonMover once it has a live target.
                        if (isADefenseDragon && GetComponent<DragonMover>() != null)
                            Destroy(GetComponent<DragonMover>());

                        // Once teleported is set this test fails at any distance, so canAttack
                        // turns true and the attack chain starts while the teleport wait is still
                        // running.
                        if (Vector3.Distance(transform.position, target.position) >= identifier.attackDistance && !teleported)
                        {
                            float waitTime = 0;
                            // A tag "Teleport(1.5)" waits 1.5 s before the jump.
                            if (HasTag("Teleport", out waitTime))
                            {
                                Instantiate(teleportParticlesPrefab, transform.position, Quaternion.identity);
                                teleported = true;
                                StartCoroutine(Teleport(waitTime));
                            }
                            else
                            {
                                // Walks along right at speed plus the boost. The lift uses frame
                                // time: at 0.02 s, |sin(π·0.02)| ≈ 0.063, so y rises by about
                                // 0.063 × jumpHeight this frame.
                                transform.position += transform.right * (identifier.speed + speedBoostAmount) * Time.deltaTime;
                                transform.position = new Vector3(transform.position.x, transform.position.y + identifier.jumpHeight * Mathf.Abs(Mathf.Sin(Mathf.PI * Time.deltaTime)), transform.position.z);
                            }
                        }
                        else
                            canAttack = true;

                        // Healers share the ranged chain. Each chain queues its own next run, so
                        // it is started once per engagement.
                        if (canAttack && !coroutineStarted)
                        {
                            if (!HasTag("Turret"))
                            {
                                if (identifier.attackType == AttackType.Range)
                                {
                                    coroutineStarted = true;
                                    StartCoroutine(RangeAttackCoroutine());
                                }
                                if (identifier.attackType == AttackType.Near)
                                {
                                    coroutineStarted = true;
                                    StartCoroutine(NearAttackCoroutine());
                                }
                                if (identifier.attackType == AttackType.Healer)
                                {
                                    coroutineStarted = true;
                                    StartCoroutine(RangeAttackCoroutine());
                                }
                            }
                            else
                            {
                                // Turret dragons place one turret per engagement, because
                                // coroutineStarted stays true until the target is lost.
                                coroutineStarted = true;
                                PlaceTurret();
                            }
                        }
                    }
                }
                else
                {
                    // Clearing both flags lets the next target start a fresh chain. FindTarget
                    // runs every frame for as long as it finds nothing.
                    canAttack = false;
                    coroutineStarted = false;
                    FindTarget();
                }
            }
            else
            {
                // Waypoints come first; the target is neither chased nor attacked until
                // FollowMultiTarget empties the list.
                if (!targetPassed)
                {
                    FollowMultiTarget(multiTarget[0]);
                }
                else
                {
                    FollowMultiTarget(multiTarget[1]);
                }
            }

        }

        if (target != null)
        {
            // Outside the training zone, a target whose health is zero or below is dropped;
            // dragons are read through DragonIdentifier, anything else through
            // MultiplayerBuilding. StopAllCoroutines ends the attack chains, a pending teleport
            // and the bullet timers, and the no-target branch above clears coroutineStarted on a
            // later frame.
            if (!TrainingZoneManager.isInTrainingZone) {
                if (target.GetComponent<MultiplayerDragon>() != null)
                {
                    if (target.GetComponent<DragonIdentifier>().currentHealth <= 0)
                    {
                        teleported = false;
                        target = null;
                        StopAllCoroutines();
                    }
                }
                else
                {
                    if (target.GetComponent<MultiplayerBuilding>().currentHealth <= 0)
                    {
                        teleported = false;
                        target = null;
                        StopAllCoroutines();
                    }
                }
            }
        }

        // Death resets the flags so nothing restarts, takes the dragon out of its manager list at
        // once and knocks it away from a point 5 units ahead. This check runs before the shield
        // refund below, so health that reaches zero within one frame kills even a shielded dragon.
        if (identifier.currentHealth <= 0 && !dead)
        {
            canAttack = false;
            teleported = false;
            coroutineStarted = false;
            target = null;
            dead = true;
            if (isADefenseDragon)
                MultiplayerManager.spawnedDefenseDragons.Remove(transform);
            else
                MultiplayerManager.spawnedMultiplayerDragons.Remove(transform);
            GetComponent<Rigidbody>().AddExplosionForce(600f, GetComponent<Rigidbody>().position + transform.right * 5, 20f, 5f);
            GetComponent<Rigidbody>().AddRelativeTorque(-Vector3.forward * 800f);
            StartCoroutine(DeathCoroutine());
        }
        // Health is clamped before the shield step, so lastHealth never goes above maxHealth.
        if (identifier.currentHealth > identifier.maxHealth)
        {
            identifier.currentHealth = identifier.maxHealth;
        }

        // The shield soaks damage by comparing this frame's health with last frame's. Any drop is
        // charged to the shield and health is restored: with lastHealth 50, health 40 and shield
        // 30, the shield goes to 20 and health back to 50.
        if (identifier.currentHealth < lastHealth && hasShield)
        {
            shieldHealth -= lastHealth - identifier.currentHealth;
            identifier.currentHealth = lastHealth;
            // Overflow is absorbed: with shield 5 and a drop of 10, health still returns to
            // lastHealth. A broken shield then removes its children named ShieldBar and Shield and
            // its ShieldBarController.
            if (shieldHealth <= 0)
            {
                Destroy(transform.Find("ShieldBar").gameObject);
                Destroy(transform.Find("Shield").gameObject);
                Destroy(GetComponent<ShieldBarController>());
                hasShield = false;
                shieldHealth = 0;
                shieldMaxHealth = 0;
            }
        }
        lastHealth = identifier.currentHealth;
    }

    /// <summary>
    /// Heads for one waypoint at base speed, without the speed boost, and counts it as reached
    /// within 4 units. Reaching multiTarget[0] switches to [1]; reaching [1] empties the list, so
    /// Update goes back to the target.
    /// </summary>
    private void FollowMultiTarget(Transform l_multiTarget)
    {
        float x = l_multiTarget.position.x - transform.position.x;
        float z = l_multiTarget.position.z - transform.position.z;
        transform.right = new Vector3(x, transform.right.y, z).normalized;
        if (Vector3.Distance(transform.position, l_multiTarget.position) > 4)
        {
            transform.position += transform.right * identifier.speed * Time.deltaTime;
            transform.position = new Vector3(transform.position.x, transform.position.y + identifier.jumpHeight * Mathf.Abs
                (Mathf.Sin(Mathf.PI * Time.deltaTime)), transform.position.z);
        } else
        {
            if (l_multiTarget == multiTarget[1])
            {
                targetPassed = false;
                multiTarget = new List<Transform>();
            } else
            {
                targetPassed = true;
            }
        }
    }

    /// <summary>
    /// Collects candidates and takes the nearest through GetClosestBuilding. Attackers look at
    /// buildings and defense dragons, defense dragons at attackers, and healers at their own side
    /// without themselves.
    /// </summary>
    public void FindTarget()
    {
        List<Transform> buildings = new List<Transform>();
        // A defense dragon rebuilds its enemy candidates only when the attacker count or the
        // destroyed-building count differs from its last snapshot; otherwise a non-healer defense
        // dragon gets no candidates and its target becomes null.
        if (!isADefenseDragon || (isADefenseDragon && (MultiplayerManager.spawnedMultiplayerDragons.Count != spawnedMultiplayerDragons.Count || destroyedBuildings != MultiplayerManager.destroyedBuildings)))
        {
            if (identifier.attackType != AttackType.Healer)
            {
                // When the first Camera found sits at x -300, attackers leave buildings out and
                // look only at defense dragons.
                if (!isADefenseDragon && identifier.attackType != AttackType.Healer && FindObjectOfType<Camera>().gameObject.transform.position.x != -300)
                {
                    buildings.AddRange(MultiplayerManager.spawnedBuildings);
                }
                if (isADefenseDragon)
                {
                    buildings.AddRange(MultiplayerManager.spawnedMultiplayerDragons);
                    // GetRange makes a copy, so later changes to the manager's list show up as a
                    // Count difference.
                    spawnedMultiplayerDragons = MultiplayerManager.spawnedMultiplayerDragons.GetRange(0, MultiplayerManager.spawnedMultiplayerDragons.Count);
                    destroyedBuildings = (int)MultiplayerManager.destroyedBuildings;
                }
                else
                {
                    buildings.AddRange(MultiplayerManager.spawnedDefenseDragons);
                }
            }
        }
        // For a healing defense dragon, GetClosestBuilding then keeps only allies whose health is
        // off its maximum.
        if (identifier.attackType == AttackType.Healer)
        {
            if (isADefenseDragon)
            {
                foreach (var spawnedDefenseDragon in MultiplayerManager.spawnedDefenseDragons)
                {
                    if (spawnedDefenseDragon != transform)
                        buildings.Add(spawnedDefenseDragon);
                }
            }
            else
            {
                foreach (var spawnedMultiplayerDragon in MultiplayerManager.spawnedMultiplayerDragons)
                {
                    if (spawnedMultiplayerDragon != transform)
                        buildings.Add(spawnedMultiplayerDragon);
                }
            }
        }
        target = GetClosestBuilding(buildings.ToArray());
        if (target != null)
        {
            // A target beyond x 57 with the dragon below x 32, or the reverse, adds two waypoints:
            // from x 20 to a target at x 70 the order is Target1 then Target2, and the reverse
            // crossing gives Target2 then Target1. Entries are appended to the list, not replacing
            // it.
            if (target.position.x > 57 && transform.position.x < 32)
            {
                multiTarget.Add(GameObject.Find("Target1").transform);
                multiTarget.Add(GameObject.Find("Target2").transform);
            }
            else if (target.position.x < 32 && transform.position.x > 57)
            {
                multiTarget.Add(GameObject.Find("Target2").transform);
                multiTarget.Add(GameObject.Find("Target1").transform);
            }
            float x = target.position.x - transform.position.x;
            float z = target.position.z - transform.position.z;
            transform.right = new Vector3(x, transform.right.y, z).normalized;
        }
    }

    /// <summary>
    /// Returns the nearest candidate that passes, or null for an empty array or when none passes;
    /// ties keep the earlier candidate. Attackers accept every candidate.
    /// </summary>
    private Transform GetClosestBuilding(Transform[] objects)
    {
        Transform bestTarget = null;
        float closestDistance = Mathf.Infinity;
        Vector3 currentPosition = transform.position;
        foreach (Transform potentialTarget in objects)
        {
            float distanceToTarget = Vector3.Distance(potentialTarget.transform.position, currentPosition);
            bool pass = false;
            if (!isADefenseDragon)
            {
                pass = true;
            }
            else
            {
                // A defense dragon accepts a candidate only when the candidate is the first thing
                // a ray toward it hits.
                RaycastHit[] hit = Physics.RaycastAll(transform.position, potentialTarget.position - transform.position, Mathf.Infinity);
                // RaycastAll returns its hits in no set order: nearest first, so hit[0] is the first thing the ray meets.
                Array.Sort(hit, (a, b) => a.distance.CompareTo(b.distance));
                if (hit[0].transform == potentialTarget) 
                    pass = true;
                // For a healing defense dragon this replaces the sight test: an ally passes when
                // its rounded health differs from maxHealth, so 79.6 rounds to 80 and fails
                // against a maximum of 80.
                if (identifier.attackType == AttackType.Healer && isADefenseDragon)
                {
                    if (potentialTarget.GetComponent<DragonIdentifier>().maxHealth != Mathf.RoundToInt(potentialTarget.GetComponent<DragonIdentifier>().currentHealth))
                    {
                        pass = true;
                    } else
                    {
                        pass = false;
                    }
                }
            }
            if (distanceToTarget < closestDistance && pass)
            {
                bestTarget = potentialTarget.transform;
                closestDistance = distanceToTarget;
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Fires one bullet after attackDelay and queues itself again while canAttack holds, so a
    /// single start keeps firing until death, target loss or StopAllCoroutines.
    /// </summary>
    IEnumerator RangeAttackCoroutine()
    {
        yield return new WaitForSeconds(identifier.attackDelay);
        if (!dead)
        {
            var l_bullet = GetPooledBullet();
            // The bullet appears one unit ahead along right, and its damage includes the boost.
            l_bullet.transform.position = transform.position + transform.right;
            l_bullet.GetComponent<BulletController>().shooter = gameObject;
            l_bullet.GetComponent<BulletController>().damage = identifier.damage + damageBoostAmount;
            l_bullet.transform.rotation = transform.rotation;
            if (HasTag("Throw"))
            {
                // A thrown bullet gets 5 extra degrees around z before it is launched along its
                // own right.
                l_bullet.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + 5);
            }
            float force = 0;
            // A tag "Throw(20)" launches the bullet at 20 along its tilted right; other dragons
            // fire at attackSpeed along their own right.
            if (HasTag("Throw", out force))
            {
                l_bullet.GetComponent<Rigidbody>().velocity = l_bullet.transform.right * force;
            }
            else
            {
                l_bullet.GetComponent<Rigidbody>().velocity = transform.right * identifier.attackSpeed;
            }
            l_bullet.SetActive(true);
            // Random.Range with ints excludes the maximum, so rndSound is 1 or 2 with equal
            // chance.
            int rndSound = UnityEngine.Random.Range(1, 3);
            AudioSource source = GetComponent<AudioSource>();
            source.volume = 0.3f;
            if (rndSound == 1)
                source.clip = identifier.firstRange;
            else
                source.clip = identifier.secondRange;
            source.Play();
            // The timer is stored on the bullet's controller but runs on this dragon, so
            // StopAllCoroutines here stops it as well.
            var l_bulletCoroutine = BulletDeactiveCoroutine(l_bullet);
            l_bullet.GetComponent<BulletController>().shooterCoroutine = l_bulletCoroutine;
            StartCoroutine(l_bulletCoroutine);
            if (canAttack)
                StartCoroutine(RangeAttackCoroutine());
        }
    }

    /// <summary>
    /// Hides a bullet 10 seconds after launch, which returns it to the pool.
    /// </summary>
    public IEnumerator BulletDeactiveCoroutine(GameObject bullet)
    {
        yield return new WaitForSeconds(10);
        bullet.SetActive(false);
    }

    /// <summary>
    /// Hits the target directly after attackDelay, with no bullet, and queues itself again while
    /// canAttack holds.
    /// </summary>
    IEnumerator NearAttackCoroutine()
    {
        yield return new WaitForSeconds(identifier.attackDelay);
        // The target may be gone by now (an electric gate clears it): then no hit.
        if (!dead && target != null)
        {
            // The hop is skipped while the dragon is inside a building trigger; triggered is
            // cleared only in Update once that building is gone, not in OnTriggerExit.
            if (!triggered)
            {
                GetComponent<Rigidbody>().AddForce(transform.up * 240);
                if (HasTag("Spin"))
                    isSpinning = true;
            }
            // A bomb leaves a 7-second effect and sets its own health to 0. The next Update runs
            // the death path, so the follow-up run queued below finds dead set and does nothing.
            if (HasTag("Bomb"))
            {
                Destroy(Instantiate(identifier.bulletParticles, transform.position, Quaternion.identity), 7);
                identifier.currentHealth = 0;
            }
            // Damage comes straight off the target's health field; a shielded target dragon takes
            // it back in its own Update.
            if (target.GetComponent<MultiplayerBuilding>() != null)
                target.GetComponent<MultiplayerBuilding>().currentHealth -= identifier.damage + damageBoostAmount;
            else
                target.GetComponent<DragonIdentifier>().currentHealth -= identifier.damage + damageBoostAmount;

            int rndSound = UnityEngine.Random.Range(1, 3);
            AudioSource source = GetComponent<AudioSource>();
            source.volume = 1f;
            if (HasTag("Bomb"))
            {
                source.volume = 0.5f;
            }
            if (rndSound == 1)
                source.clip = identifier.firstRange;
            else
                source.clip = identifier.secondRange;
            source.Play();
            if (canAttack)
                StartCoroutine(NearAttackCoroutine());
        }
    }

    private void PlaceTurret()
    {
        // bulletParticles is used as the turret prefab and must carry a TurretController, and this
        // dragon a TurretBoost. The turret stands 4 units ahead at y 0 and faces the target; the
        // boost adds damage and health and cuts attackDelay.
        GameObject l_turret = Instantiate(identifier.bulletParticles);
        l_turret.GetComponent<TurretController>().isDefense = isADefenseDragon;
        l_turret.transform.position = transform.position + 4 * transform.right;
        l_turret.transform.position = new Vector3(l_turret.transform.position.x, 0, l_turret.transform.position.z);
        float x = target.position.x - transform.position.x;
        float z = target.position.z - transform.position.z;
        l_turret.transform.right = new Vector3(x, l_turret.transform.right.y, z).normalized;
        var l_turretBoost = GetComponent<TurretBoost>();
        var l_turretController = l_turret.GetComponent<TurretController>();
        l_turretController.damage += l_turretBoost.damage;
        l_turretController.maxHealth += l_turretBoost.health;
        l_turretController.attackDelay -= l_turretBoost.attackDelay;
    }

    public void StartOrFinishMasterAbility()
    {
        // The pool being replaced goes once its bullets' 10-second flights are over.
        Destroy(pool, 10);
        // The new pool is built at once, so new shots never reuse the old bullets.
        SpawnPooledBullets();
    }

    private void SetTags()
    {
        // Empty entries are dropped: "Throw(20);;Spin" gives "Throw(20)" and "Spin".
        tags = identifier.specialTag.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Matches by substring, so "Throw" also finds "Throw(20)", and any tag that contains the text
    /// counts.
    /// </summary>
    public bool HasTag(string tag)
    {
        foreach (var t in tags)
        {
            if (t.Contains(tag))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first matching tag supplies the value; value is 0 when no tag matches.
    /// </summary>
    public bool HasTag(string tag, out float value)
    {
        foreach (var t in tags)
        {
            if (t.Contains(tag))
            {
                // Tag values are written as "Name(value)": the text after the first "(" has ")"
                // stripped and is parsed as a float, so "Teleport(1.5)" yields 1.5. A matching tag
                // with no "(" throws here; the value is read with a dot, whatever the device's culture.
                var l_value = t.Split(new string[] { "(" }, StringSplitOptions.RemoveEmptyEntries)[1].Replace(")","");
                value = float.Parse(l_value, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
        }
        value = 0;
        return false;
    }

    private void OnTriggerStay(Collider collision)
    {
        // While a defense dragon overlaps a building it becomes a trigger without gravity, and it
        // remembers that building's collider for Update.
        if (isADefenseDragon && collision.transform.GetComponent<MultiplayerBuilding>() != null)
        {
            GetComponent<Collider>().isTrigger = true;
            GetComponent<Rigidbody>().useGravity = false;
            triggered = true;
            other = collision;
        }
    }

    /// <summary>
    /// Leaving the building restores the collider and gravity, but triggered and the remembered
    /// collider stay as they are.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (isADefenseDragon && other.transform.GetComponent<MultiplayerBuilding>() != null)
        {
            GetComponent<Collider>().isTrigger = false;
            GetComponent<Rigidbody>().useGravity = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Touching an object named ElectricGate registers this dragon with the gate, drops its
        // target and halts Update's movement and targeting until canStartFindTarget is set true
        // again.
        if (other.transform.name == "ElectricGate")
        {
            other.transform.GetComponent<ElectricGateController>().affectedDragons.Add(this);
            target = null;
            canStartFindTarget = false;
        }
    }

    IEnumerator Teleport(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The target may be gone by now (an electric gate clears it): then no teleport.
        if (target == null)
        {
            teleported = false;
            yield break;
        }
        // Places the dragon exactly attackDistance from the target on the line through both: from
        // x 0 to a target at x 30 with attackDistance 10, it lands at x 20. teleported stays set.
        Vector3 direction = (target.position - transform.position).normalized;
        Vector3 travel = direction * ((target.position - transform.position).magnitude - identifier.attackDistance);
        Vector3 gap = target.position - transform.position - travel;
        transform.position = target.position - gap;
    }

    /// <summary>
    /// After 3 s the body goes: a master dragon is hidden and stops colliding at once and is
    /// destroyed 12 s later, while any other dragon is destroyed right away. The bullet pool is
    /// destroyed as well.
    /// </summary>
    IEnumerator DeathCoroutine()
    {
        yield return new WaitForSeconds(3);
        if (!isADefenseDragon)
        {
            spawnedMultiplayerDragons.Remove(transform);
            MultiplayerManager.spawnedMultiplayerDragons.Remove(transform);
        }
        if (identifier.isAMasterDragon)
        {
            gameObject.GetComponent<MeshRenderer>().enabled = false;
            gameObject.GetComponent<Collider>().enabled = false;
            Destroy(gameObject, 12);
        } else
        {
            Destroy(gameObject);
        }
        Destroy(pool);
    }
}
