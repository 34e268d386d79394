/*
 * Links a dragged object to the owned-dragon record it represents.
 */
using UnityEngine;

public class AllDragonDrag : MonoBehaviour
{
    public AllDragon dragon;
}
