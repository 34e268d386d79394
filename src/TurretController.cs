/*
 * Runs a turret that, after RealStart is called, turns its head toward the nearest enemy in range.
 * It fires rigidbody bullets while a ray along the head's right axis hits that enemy. Targets come
 * from MultiplayerManager's static lists, chosen by isDefense. Update handles aiming and starts a
 * self-rescheduling ShootCoroutine chain, which canAttack gates and the shooting field tracks. A
 * separate lifetime coroutine ends everything by spawning a fractured prefab and destroying the
 * turret.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TurretController : MonoBehaviour
{
    public int maxHealth;
    public int damage;
    public float attackDelay;
    public int maxDistance;
    public float lifetime;
    public GameObject bulletPrefab;
    public GameObject fracturedPrefab;
    public AudioClip soundEffect;
    public Transform target;
    private Transform head;
    private bool canAttack;
    /// <summary>
    /// Update does nothing until RealStart sets this, so the turret stays idle if RealStart is
    /// never called.
    /// </summary>
    private bool start;
    /// <summary>
    /// Holds the most recent link of the shoot chain, because each shot starts the next coroutine.
    /// </summary>
    private Coroutine shooting;

    [HideInInspector] public float currentHealth;
    [HideInInspector] public bool isDefense;

    /// <summary>
    /// Each call adds another AudioSource and starts another lifetime timer.
    /// </summary>
    public void RealStart()
    {
        currentHealth = maxHealth;
        gameObject.AddComponent<AudioSource>().volume = .15f;
        head = transform.Find("Head");
        start = true;
        StartCoroutine(LifetimeCoroutine());

        FindTarget();
    }

    private void Update()
    {
        if (start)
        {
            if (target != null)
            {
                // Поворачиваем "головку"
                head.rotation = Quaternion.Slerp(
                    head.rotation,
                    Quaternion.Euler(0, Quaternion.LookRotation(target.position - head.position).eulerAngles.y - 90, 0),
                    Time.deltaTime * 2
                );
                // Slerp can leave pitch or roll, so rebuilding from yaw alone keeps the head
                // level. The -90 offset turns the head's right axis toward the target, and the ray
                // and bullet velocity both use that axis.
                head.rotation = Quaternion.Euler(0, head.rotation.eulerAngles.y, 0);

                // Если луч попадает в цель, начинаем стрелять
                if (!canAttack)
                {
                    // The ray has no length limit, and shooting starts only when the first
                    // collider hit is the target, so anything in between blocks firing.
                    if (Physics.Raycast(head.position, head.right, out RaycastHit hit))
                    {
                        if (hit.transform == target)
                        {
                            canAttack = true;
                            shooting = StartCoroutine(ShootCoroutine());
                        }
                    }
                }
            }
            else
            {
                // Если цели нет, ищем новую
                canAttack = false;
                // With canAttack cleared, a pending shot still fires once after its delay and then
                // the chain ends. FindTarget leaves target null when nothing is in range, so this
                // repeats every frame.
                FindTarget();
            }

            // Проверка: если цель - MultiplayerDragon и его здоровье <= 0, сбрасываем цель
            if (target != null)
            {
                var multiDragon = target.GetComponent<MultiplayerDragon>();
                // Only dragon targets are dropped at zero health. Other targets stay until their
                // object is destroyed and compares equal to null.
                if (multiDragon != null && target.GetComponent<DragonIdentifier>().currentHealth <= 0)
                {
                    target = null;
                    if (shooting != null) StopCoroutine(shooting);   // the running chain, not a new one
                }
            }
        }
    }

    private IEnumerator ShootCoroutine()
    {
        // The delay comes before every shot, including the first, so a new target is hit
        // attackDelay seconds after the ray first reaches it.
        yield return new WaitForSeconds(attackDelay);

        GameObject bullet = Instantiate(bulletPrefab);
        bullet.transform.position = new Vector3(head.position.x, head.position.y + 0.9f, head.position.z);
        // Speed is 20 units per second, so a bullet travels at most 200 units before the 10-second
        // destroy if no other force acts on it.
        bullet.GetComponent<Rigidbody>().velocity = head.right * 20;
        Destroy(bullet, 10f);

        // Звук
        GetComponent<AudioSource>().clip = soundEffect;
        GetComponent<AudioSource>().Play();

        // Если атака не прервана, стреляем дальше
        if (canAttack)
        {
            shooting = StartCoroutine(ShootCoroutine());
        }
    }

    private IEnumerator LifetimeCoroutine()
    {
        // Сколько времени до "фрагментации" и удаления
        yield return new WaitForSeconds(lifetime);

        canAttack = false;
        // This also ends any shoot chain, so no bullet spawns after the turret is removed.
        StopAllCoroutines();

        GameObject fractured = Instantiate(fracturedPrefab);
        fractured.transform.position = transform.position;
        // The explosion point sits 3.5 units below the turret's position.
        fractured.GetComponent<FracturedObject>().Explode(
            new Vector3(transform.position.x, transform.position.y - 3.5f, transform.position.z),
            350
        );
        Destroy(gameObject);
    }

    // Ищем ближайшую цель в радиусе maxDistance
    private void FindTarget()
    {
        List<Transform> potentialEnemies = new List<Transform>();

        // Attacking turrets target defense dragons and buildings, while defense turrets target
        // players' dragons. The range check is inclusive, so an enemy exactly maxDistance away
        // qualifies.
        if (!isDefense)
        {
            // Атакуем драконов-защитников и здания
            potentialEnemies.AddRange(MultiplayerManager.spawnedDefenseDragons
                .Where(x => Vector3.Distance(transform.position, x.position) <= maxDistance));
            potentialEnemies.AddRange(MultiplayerManager.spawnedBuildings
                .Where(x => Vector3.Distance(transform.position, x.position) <= maxDistance));
        }
        else
        {
            // Турель защиты атакует драконов игроков
            potentialEnemies.AddRange(MultiplayerManager.spawnedMultiplayerDragons
                .Where(x => Vector3.Distance(transform.position, x.position) <= maxDistance));
        }

        // Выбираем ближайшего из списка
        Transform nearest = GetNearestEnemy(potentialEnemies.ToArray());
        // The current target is kept when nothing is found in range.
        if (nearest != null)
        {
            target = nearest;
        }
    }

    private Transform GetNearestEnemy(Transform[] enemies)
    {
        float nearestDistance = Mathf.Infinity;
        Transform nearest = null;
        foreach (var e in enemies)
        {
            float dist = Vector3.Distance(transform.position, e.position);
            // The strict comparison keeps the first of equal distances, and defense dragons come
            // before buildings. For distances 12, 5 and 5, the second enemy wins. An empty array
            // returns null.
            if (dist < nearestDistance)
            {
                nearestDistance = dist;
                nearest = e;
            }
        }
        return nearest;
    }
}
