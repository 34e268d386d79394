using UnityEngine;

public class PropellerController : MonoBehaviour
{
    public float speed;

    // Update is called once per frame
    void Update()
    {
        // Rotation is per frame, not per second, so spin rate depends on frame rate.
        transform.Rotate(new Vector3(0, 0, speed));
    }
}
