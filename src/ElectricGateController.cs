/*
 * Takes 0.2 health from each dragon in affectedDragons every physics step and drops a dragon from
 * the list once its health reaches zero or less.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElectricGateController : MonoBehaviour
{
    [HideInInspector]
    public List<MultiplayerDragon> affectedDragons = new List<MultiplayerDragon>();

    private void FixedUpdate()
    {
        // Removals are collected first because changing a list while foreach enumerates it throws.
        List<MultiplayerDragon> toRemove = new List<MultiplayerDragon>();
        foreach(MultiplayerDragon m in affectedDragons)
        {
            m.GetComponent<DragonIdentifier>().currentHealth -= 0.2f;
            if(m.GetComponent<DragonIdentifier>().currentHealth<=0)
            {
                toRemove.Add(m);
            }
        }
        toRemove.ForEach(x => { affectedDragons.Remove(x); });
    }
}
