/*
 * Holds an obstacle's cost, 750 unless set in the Inspector, and a hidden originalMatchPosition.
 */
using UnityEngine;

public class ObstacleCost : MonoBehaviour
{
    public int cost=750;
    [HideInInspector]
    public Vector3 originalMatchPosition;
}
