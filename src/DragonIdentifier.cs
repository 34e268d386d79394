/*
 * Holds one dragon's combat, movement and sound settings; Start saves the starting damage and
 * attackDelay and fills health to its maximum.
 */
using UnityEngine;

public class DragonIdentifier : MonoBehaviour
{
    public int maxHealth;
    public int damage;
    [HideInInspector]
    public int originalDamage;

    public float speed;
    public float jumpHeight;
    public float attackDistance;
    public float attackDelay;
    public float attackSpeed;

    public GameObject bulletParticles;

    public AttackType attackType;
    public string specialTag;
    public bool isAMasterDragon;

    public AudioClip firstRange;
    public AudioClip secondRange;

    [Header("Generated members")]
    public float absolutePower;
    public float relativePower;

    [HideInInspector]
    public float originalAttackSpeed;

    [HideInInspector]
    public float currentHealth;

    void Start()
    {
        // These copies keep the inspector values as a baseline for later changes.
        originalDamage = damage;
        // Holds the starting attackDelay value, not attackSpeed.
        originalAttackSpeed = attackDelay;
        currentHealth = maxHealth;
    }

    
}
