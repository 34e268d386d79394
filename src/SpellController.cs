/*
 * Drives a spell projectile: on a non-decorative collision it spawns the effect for its SpellType
 * at the impact point, shatters a glass prefab and destroys itself. Most types create a prefab at
 * the impact x and z at a fixed height and tag it "Spell". They then attach a SpellEffect filled
 * from this component's settings, and that component runs the effect on its own. Fire and Wall
 * objects are pushed downward by physics, and Skeletal drops skeleton prefabs around the impact.
 * Only the settings group that matches spellType is read.
 */
using UnityEngine;

public class SpellController : MonoBehaviour
{
    public GameObject particles;
    public GameObject brokeGlassPrefab;
    public SpellType spellType;
    /// <summary>
    /// Set at the end of SpawnParticles so the effect cannot be spawned twice.
    /// </summary>
    bool spawned;

    [Header("Rainbow Spell Settings")]
    public GameObject particlesPrefab;
    public float circleDuration;
    public float healthPerSecond;

    [Header("Shield Spell Settings")]
    public GameObject shieldParticles;
    public float shieldHealth;

    [Header("Skeletal Spell Settings")]
    public GameObject skeletonPrefab;
    public int skeletonsNumber;
    public float distanceBetweenSkeletons;

    [Header("Black Hole Spell Settings")]
    public float duration;
    public float attractionSpeed;
    public float damagePerSecond;

    [Header("Wall Spell Settings")]
    public GameObject wallPrefab;
    public GameObject fracturedWallPrefab;
    public float height;
    public float wallDuration;

    [Header("Fire Spell Settings")]
    public GameObject fireballPrefab;
    public float spawnHeight;
    public float damage;

    [Header("Shrink Spell Settings")]
    public int lifetime;
    public float shrinkedScale;
    [Range(0, 100)]
    public int damageReduction;
    [Range(0, 100)]
    public int healthReduction;

    [Header("Hypernova Spell Settings")]
    public float radius;
    public float maxDamage;
    public float maxPush;

    [HideInInspector]
    public bool isDecorative = false;

    void OnCollisionEnter(Collision collision)
    {
        if (!isDecorative)
        {
            if (!spawned)
            {
                SpawnParticles();
                SpawnGlass();
            }

            Destroy(gameObject);
        }
    }

    void SpawnParticles()
    {
        // The branches are separate ifs, but only the one matching spellType runs.
        if (spellType == SpellType.BlackHole)
        {
            GameObject particle = Instantiate(particles);
            particle.transform.position = new Vector3(transform.position.x, 0.3f, transform.position.z);
            particle.transform.tag = "Spell";

            SpellEffect spawnedParticle = particle.AddComponent<SpellEffect>();
            spawnedParticle.spell = SpellType.BlackHole;
            // The values are copied now, so changing this component after impact does not affect
            // the running effect.
            spawnedParticle.duration = duration;
            spawnedParticle.attractionSpeed = attractionSpeed;
            spawnedParticle.damagePerSecond = damagePerSecond;
        }

        if (spellType == SpellType.Rainbow)
        {
            GameObject particle = Instantiate(particles);
            particle.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
            particle.transform.tag = "Spell";

            SpellEffect spawnedParticle = particle.AddComponent<SpellEffect>();
            spawnedParticle.spell = SpellType.Rainbow;
            spawnedParticle.duration = circleDuration;
            spawnedParticle.healthPerSecond = healthPerSecond;
            spawnedParticle.healingParticles = particlesPrefab;
        }

        if (spellType == SpellType.Shrink)
        {
            GameObject particle = Instantiate(particles);
            particle.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
            particle.transform.tag = "Spell";

            SpellEffect spawnedParticle = particle.AddComponent<SpellEffect>();
            spawnedParticle.spell = SpellType.Shrink;
            // lifetime is a whole number of seconds, turned into the effect's float duration.
            spawnedParticle.duration = lifetime;
            spawnedParticle.damageReduction = damageReduction;
            spawnedParticle.scale = shrinkedScale;
            spawnedParticle.healthReduction = healthReduction;
        }

        if (spellType == SpellType.Fire)
        {
            GameObject particle = Instantiate(fireballPrefab);
            particle.transform.position = new Vector3(transform.position.x, spawnHeight, transform.position.z);
            particle.transform.tag = "Spell";

            // With ForceMode.Force the push acts for one physics step, so the speed change is 400
            // times the step length divided by the fireball's mass.
            particle.GetComponent<Rigidbody>().AddForce(-particle.transform.up * 400, ForceMode.Force);
            particle.GetComponent<FireballCollider>().damage = damage;
        }

        if (spellType == SpellType.Shield)
        {
            GameObject particle = Instantiate(particles);
            particle.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
            particle.transform.tag = "Spell";

            SpellEffect spawnedParticle = particle.AddComponent<SpellEffect>();
            spawnedParticle.spell = SpellType.Shield;
            spawnedParticle.shieldParticles = shieldParticles;
            spawnedParticle.shieldHealth = shieldHealth;
            // The shield zone lasts one cycle of the prefab's particle system, read from the
            // prefab asset rather than the instance.
            spawnedParticle.duration = particles.GetComponent<ParticleSystem>().main.duration;
        }

        if (spellType == SpellType.Skeletal)
        {
            GameObject particle = Instantiate(particles);
            particle.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
            particle.transform.tag = "Spell";

            SpawnSkeletons(particle);
        }

        if (spellType == SpellType.Wall)
        {
            GameObject particle = Instantiate(wallPrefab);
            particle.transform.position = new Vector3(transform.position.x, height, transform.position.z);

            particle.GetComponent<Rigidbody>().AddForce(-particle.transform.up * 500);
            // The first assignment replaces any constraints from the prefab; the second adds Z, so
            // only X and Z rotation are frozen.
            particle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX;
            particle.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotationZ;

            SpellEffect spawnedParticle = particle.AddComponent<SpellEffect>();
            spawnedParticle.spell = SpellType.Wall;
            spawnedParticle.duration = wallDuration;
            spawnedParticle.scale = shrinkedScale;
            spawnedParticle.fracturedWall = fracturedWallPrefab;
        }

        if (spellType == SpellType.Hypernova)
        {
            GameObject particle = Instantiate(particles);
            particle.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
            particle.transform.tag = "Spell";

            SpellEffect spawnedParticle = particle.AddComponent<SpellEffect>();
            spawnedParticle.spell = SpellType.Hypernova;
            // radius becomes the effect's range; damage and push fall off linearly from their
            // maximum at the center to zero at that distance.
            spawnedParticle.range = radius;
            spawnedParticle.maxDamage = maxDamage;
            spawnedParticle.maxPush = maxPush;
        }

        spawned = true;
    }

    void SpawnSkeletons(GameObject spawnedParticles)
    {
        for (int i = 0; i < skeletonsNumber; i++)
        {
            GameObject skeleton = Instantiate(skeletonPrefab);

            // x and z are drawn separately, so skeletons land within a square of side 2 ×
            // distanceBetweenSkeletons around the effect, not within a circle.
            float x = Random.Range(-distanceBetweenSkeletons, distanceBetweenSkeletons);
            float rotationY = Random.Range(0f, 360f);
            float z = Random.Range(-distanceBetweenSkeletons, distanceBetweenSkeletons);

            // Spawned 45 units up and pushed down so they fall onto the field; SkeletonController
            // activates each one when it lands on a Slot.
            skeleton.transform.position = new Vector3(spawnedParticles.transform.position.x + x, 45, spawnedParticles.transform.position.z + z);
            skeleton.transform.localRotation = Quaternion.Euler(0, rotationY, 0);

            skeleton.GetComponent<Rigidbody>().AddForce(-skeleton.transform.up * 1000, ForceMode.Force);
        }
    }

    public void SpawnGlass()
    {
        GameObject glass = Instantiate(brokeGlassPrefab, transform.position, Quaternion.identity);
        // Explodes the glass from its own center with force 250, scattering the fragments outward.
        glass.GetComponent<FracturedObject>().Explode(glass.transform.position, 250.0f);
        All.soundsManager.PlayEffect("glass");
    }
}
