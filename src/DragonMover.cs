/*
 * Turns an idle dragon to random headings at random intervals, alternating a new random heading
 * with its opposite, and swaps in a small-dragon animator when flagged; objects whose name
 * contains "Santa" keep their first child pinned below them.
 */
using UnityEngine;

public class DragonMover : MonoBehaviour
{
    public float time = 1f;
    private float timer;
    private int randomRotation;
    private Quaternion targetRotation;

    private bool canRotate;
    private bool secondRotation;
    public bool smallDragon;

    // Start is called before the first frame update
    void Start()
    {
        // Random.Range with floats includes both ends, so the first turn comes after time to
        // time+2 seconds.
        timer = Random.Range(time, time+2f);
        if (transform.name.Contains("Santa"))
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }
    private void Update()
    {
        if (smallDragon)
        {
            // Loaded once, then the flag is cleared so later frames skip the load.
            GetComponent<Animator>().runtimeAnimatorController = Resources.Load("SmallDragon") as RuntimeAnimatorController;
            smallDragon = false;
        }
    }
    void FixedUpdate()
    {      
        timer -= Time.fixedDeltaTime;
        if (timer <= 0)
        {
            if(!secondRotation)
            {
                randomRotation = Random.Range(0, 360);
                secondRotation = true;
            }
            else if (secondRotation)
            {
                // Example: a first heading of 100 degrees is followed by 280, turning the dragon
                // round.
                randomRotation = randomRotation + 180;
                secondRotation = false;
            }
            
            targetRotation = Quaternion.Euler(0, randomRotation, 0);
            canRotate = true;
            timer = Random.Range(time, time + 2.0f);
        }

        // Quaternion equality is approximate, so the slerp, covering 10% of the remaining angle
        // each step, stops once close enough.
        if(transform.rotation == targetRotation)
        {
            canRotate = false;
        }

        if (canRotate)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 0.1f);
        }
        
        if(transform.name.Contains("Santa"))
        {
            transform.GetChild(0).position = new Vector3(transform.position.x, transform.position.y-2.06f, transform.position.z);
            transform.GetChild(0).rotation = new Quaternion(0,1,0,0);
        }
    }
}
