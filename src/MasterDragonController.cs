/*
 * Runs a master dragon's special ability. DoAbility spawns a short-lived burst effect, picks one
 * of three abilities from masterDragon, then calls StartOrFinishMasterAbility on the dragon's
 * MultiplayerDragon. Each ability changes stats at once and starts a coroutine that waits
 * abilityDuration seconds before undoing them; only the Rainbow restore calls
 * StartOrFinishMasterAbility a second time. The Moon heal is spread over FixedUpdate, gated by
 * isAbilityActive and the accumulated time. Update removes the ability button once this dragon's
 * health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterDragonController : MonoBehaviour
{
    DragonIdentifier identifier;

    public MasterDragon masterDragon;
    public float abilityDuration;
    public GameObject masterDragonParticles;
    [HideInInspector]
    public GameObject abilityButton;

    [Header("Rainbow Dragon")]
    public int healthRestored;
    public int damageIncreased;
    public GameObject newParticlesPrefab;
    /// <summary>
    /// Saved by RainbowAbility so the restore coroutine can put the dragon's own damage and bullet
    /// effect back.
    /// </summary>
    float originalDamage;
    GameObject originalParticles;

    [Header("Sun Dragon")]
    public int allDragonsDamageIncrease;
    public int allDragonsSpeedIncrease;
    public GameObject rageParticlesPrefab;
    GameObject sun;

    [Header("Moon Dragon")]
    public int regenerationPerSecond;
    public GameObject healingParticlesPrefab;
    /// <summary>
    /// True only between MoonAbility and the end of its restore coroutine; FixedUpdate heals only
    /// while it is set.
    /// </summary>
    bool isAbilityActive = false;
    GameObject moon;
    /// <summary>
    /// Seconds accumulated since the last Moon heal tick.
    /// </summary>
    float time;

    /// <summary>
    /// Heal interval in seconds; with regenerationPerSecond 5, every listed dragon gains 5 health
    /// once per second.
    /// </summary>
    float timer = 1f;

    private void Start()
    {
        identifier = GetComponent<DragonIdentifier>();
    }

    private void Update()
    {
        if (identifier.currentHealth <= 0 && abilityButton != null)
        {
            Destroy(abilityButton);
        }
    }

    private void FixedUpdate()
    {
        if (isAbilityActive)
        {
            // With a fixedDeltaTime of 0.02, time reaches 1 after 50 steps, giving one heal tick.
            time += Time.fixedDeltaTime;

            if (time >= timer)
            {
                foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
                {
                    dragon.GetComponent<DragonIdentifier>().currentHealth += regenerationPerSecond;
                }

                // Reset to zero rather than reduced by timer, so any overshoot past the interval
                // is dropped.
                time = 0;
            }
        }
    }

    public void DoAbility()
    {
        // The burst effect destroys itself after 3 seconds, whichever ability runs.
        Destroy(Instantiate(masterDragonParticles, transform.position, Quaternion.identity), 3f);

        // Three separate checks on one enum value, so at most one ability runs per call.
        if(masterDragon == MasterDragon.Rainbow)
        {
            RainbowAbility();
        }
        if(masterDragon == MasterDragon.Sun)
        {
            SunAbility();
        }
        if(masterDragon == MasterDragon.Moon)
        {
            MoonAbility();
        }

        GetComponent<MultiplayerDragon>().StartOrFinishMasterAbility();
    }

    void RainbowAbility()
    {
        identifier = GetComponent<DragonIdentifier>();
        originalDamage = identifier.damage;
        originalParticles = identifier.bulletParticles;

        identifier.currentHealth += healthRestored;
        // Damage is replaced, not increased: damageIncreased becomes the new damage value while
        // the ability lasts.
        identifier.damage = damageIncreased;
        identifier.bulletParticles = newParticlesPrefab;

        StartCoroutine(RestoreRainbowDragonCoroutine());
    }

    void SunAbility()
    {
        sun = GameObject.Find("Sun");
        sun.GetComponent<Animator>().SetTrigger("play");

        foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
        {
            dragon.GetComponent<MultiplayerDragon>().damageBoostAmount = allDragonsDamageIncrease;
            dragon.GetComponent<MultiplayerDragon>().speedBoostAmount = allDragonsSpeedIncrease;

            // Named so RestoreSunDragonCoroutine can find it with Find("Rage").
            Instantiate(rageParticlesPrefab, dragon).transform.name = "Rage";
        }

        StartCoroutine(RestoreSunDragonCoroutine());
    }

    void MoonAbility()
    {
        moon = GameObject.Find("Moon");
        moon.GetComponent<Animator>().SetTrigger("play");

        foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
        {
            // Named so RestoreMoonDragonCoroutine can find it with Find("Healing").
            Instantiate(healingParticlesPrefab, dragon).transform.name = "Healing";
        }

        isAbilityActive = true;
        StartCoroutine(RestoreMoonDragonCoroutine());
    }

    IEnumerator RestoreRainbowDragonCoroutine()
    {
        yield return new WaitForSeconds(abilityDuration);

        // originalDamage was stored as a float, so it is cast back to int when restored.
        identifier.damage = (int)originalDamage;
        identifier.bulletParticles = originalParticles;

        GetComponent<MultiplayerDragon>().StartOrFinishMasterAbility();
    }

    IEnumerator RestoreSunDragonCoroutine()
    {
        yield return new WaitForSeconds(abilityDuration);

        sun.GetComponent<Animator>().SetTrigger("back");

        foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
        {
            // Boosts are set to zero rather than reduced, so any boost a dragon had before the
            // ability is cleared as well.
            dragon.GetComponent<MultiplayerDragon>().damageBoostAmount = 0;
            dragon.GetComponent<MultiplayerDragon>().speedBoostAmount = 0;

            // A dragon spawned while the ability ran has no Rage child.
            Transform rage = dragon.Find("Rage");
            if (rage != null)
            {
                rage.GetComponent<ParticleSystem>().Stop();
                Destroy(rage.gameObject, 2f);
            }
        }
    }

    IEnumerator RestoreMoonDragonCoroutine()
    {
        yield return new WaitForSeconds(abilityDuration);

        foreach (Transform dragon in MultiplayerManager.spawnedMultiplayerDragons)
        {
            // A dragon spawned while the ability ran has no Healing child.
            Transform healing = dragon.Find("Healing");
            if (healing != null)
            {
                healing.GetComponent<ParticleSystem>().Stop();
                Destroy(healing.gameObject, 2f);
            }
        }

        moon.GetComponent<Animator>().SetTrigger("back");
        // Both are cleared so a later Moon ability starts a full one-second interval before its
        // first heal.
        isAbilityActive = false;
        time = 0;
    }
}
