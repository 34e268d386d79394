using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class ParkSaves
{
    public int space;                                   // Space left in the park for the dragons
    public List<HabitatDragon> allDragons;                 // Instance of all the dragons that should be in there

    public DateTime lastTime;                           // The last time playing the game to work out the time difference
}

// Park identifier script
public class ParkIdentifier : MonoBehaviour
{
    public int space;                                   // Space left in the park for the dragons
    public int maxSpace;                                // Max space in the park
    public Vector3[] spawnPos;                          // Spawnable dragons
    public List<HabitatDragon> allDragons;                 // Instance of all the dragons that should be in there

    public DateTime lastTime;                           // The last time playing the game to work out the time difference

    // Start function
    void Start()
    {
        // This is the absolute difference in whole seconds. A lastTime later than now still counts
        // as time passed.
        float secondsDelta = Mathf.FloorToInt(Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds));
        foreach (HabitatDragon habitatDragon in allDragons)
        {
           // Dragons that had already finished growing are grown again on load, which rebuilds the
           // grown model and the AllDragons entry.
           if (habitatDragon.remaingGrowingTime <= 0)
            {
                GrowDragon(habitatDragon);
            }
           else
           {
                habitatDragon.remaingGrowingTime -= secondsDelta;
                if (habitatDragon.remaingGrowingTime <= 0)
                {
                    GrowDragon(habitatDragon);
                }
            }
        }
    }

    // Fixed update function
    void FixedUpdate()
    {
        foreach (HabitatDragon habitatDragon in allDragons)
        {
            if(habitatDragon.remaingGrowingTime <= 0)
            {
                // GrowDragon sets the time to -4, which is below -3. That stops the dragon from
                // growing again on every later tick.
                if(habitatDragon.remaingGrowingTime > -3)
                {
                    GrowDragon(habitatDragon);
                }
            }
            else
            {
                habitatDragon.remaingGrowingTime -= Time.fixedDeltaTime;
            }
        }
    }

    // Grows the dragon
    void GrowDragon(HabitatDragon dragon)
    {
        int index = 0;
        // This finds the dragon's position in the list. The same index is used as the child index,
        // so the children must be kept in the same order as allDragons.
        for(index = 0; index < allDragons.Count; index++)
        {
            if(allDragons[index] == dragon)
            {
                break;
            }
        }

        Transform dragonTransform = transform.GetChild(index);
        dragonTransform.GetComponent<DragonMover>().smallDragon = false;
        dragonTransform.localPosition = new Vector3(dragonTransform.localPosition.x, -1.3f, dragonTransform.localPosition.z);
        dragonTransform.GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Dragon") as RuntimeAnimatorController;
        // The value -4 marks the dragon as already grown. FixedUpdate skips any value of -3 or
        // lower.
        dragon.remaingGrowingTime = -4;

        AllDragon allDragon = new AllDragon();
        allDragon.dragonGameobject = dragonTransform.gameObject;
        allDragon.dragonName = dragon.name;
        allDragon.habitatDragon = dragon;
        allDragon.isBreeding = false;
        FindObjectOfType<AllDragons>().allDragons.Add(allDragon);
    }
}
