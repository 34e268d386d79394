/*
 * A practice target that shows a camera-facing info canvas when a BulletController hits it. Type 0
 * shows the distance to the bullet's shooter, and type 1 shows each hit's damage and a running
 * damage per second. The canvas stays up for 3.5 seconds after the last hit; after that
 * FixedUpdate hides it and resets the timer and the damage total.
 */
using UnityEngine;
using UnityEngine.UI;
public class PracticeTargetController : MonoBehaviour
{
    //0=range
    //1=DPS
    public int targetType;
    GameObject infoCanvas;
    Camera mainCamera;
    Vector3 direction;
    float remainingTime;
    float secondTimer;
    bool secondTimerEnabled;
    int totalDamage;
    // Start is called before the first frame update
    void Start()
    {
        infoCanvas = transform.Find("InfoCanvas").gameObject;
        infoCanvas.SetActive(false);
        mainCamera = Camera.main;
        // Plane 4 of CalculateFrustumPlanes is the near plane, whose normal points along the view.
        // It is computed once, and Update keeps the canvas turned along it.
        direction = GeometryUtility.CalculateFrustumPlanes(mainCamera)[4].normal;
    }

    // Update is called once per frame
    void Update()
    {
        infoCanvas.transform.rotation = Quaternion.LookRotation(direction);
    }
    private void FixedUpdate()
    {
        if(remainingTime>0)
        {
            remainingTime -= Time.fixedDeltaTime;
        }
        else
        {
            infoCanvas.SetActive(false);
            secondTimer = 0;
            secondTimerEnabled = false;
            totalDamage = 0;
        }
        // secondTimer only runs after a DPS hit starts it, so it measures the length of the
        // current run of hits.
        if(secondTimerEnabled ==true)
        {
            secondTimer += Time.fixedDeltaTime;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if(targetType ==0 && other.transform.GetComponent<BulletController>() !=null)
        {
            infoCanvas.SetActive(true);
            remainingTime = 3.5f;
            // Rounded distance from this target to the shooter at the moment of the hit.
            int range = Mathf.RoundToInt(Vector3.Distance(transform.position, other.transform.GetComponent<BulletController>().shooter.transform.position));
            infoCanvas.transform.Find("Resizer").GetChild(0).GetComponent<Text>().text = "Range: " + range;
        }
        if (targetType == 1 && other.transform.GetComponent<BulletController>() != null)
        {
            infoCanvas.SetActive(true);
            remainingTime = 3.5f;
            secondTimerEnabled = true;
            int damage = other.transform.GetComponent<BulletController>().damage;
            infoCanvas.transform.Find("Resizer").GetChild(0).GetComponent<Text>().text = "Damage: " + damage;
            totalDamage += damage;
            float DPS = 0;
            // Under one second the total is shown unchanged instead of dividing by a tiny time;
            // for example, a total of 30 after 2.5 seconds shows 12.0.
            if(secondTimer<1)
            {
                DPS = totalDamage;
            }
            else
            {
                DPS = totalDamage / secondTimer;
            }
            infoCanvas.transform.Find("Resizer2").GetChild(0).GetComponent<Text>().text = "D/Second: " + DPS.ToString("n1");
        }
    }
}
