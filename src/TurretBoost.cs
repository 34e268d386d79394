/*
 * Holds damage, health and attack delay values set in the inspector, with no behavior.
 */
using UnityEngine;

public class TurretBoost : MonoBehaviour
{
    public int damage;
    public int health;
    public float attackDelay;
}
