using UnityEngine;

public class StarController : MonoBehaviour
{
    public Transform target;
    public float speed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is degrees per frame around the world Y axis through the target.
        transform.RotateAround(target.position, Vector3.up, speed);
    }
}
