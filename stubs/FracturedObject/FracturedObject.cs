// Stand-in for the fracture asset's FracturedObject component: Explode records where and how hard;
// no chunks fly.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    bool exploded;
    Vector3 explosionPosition;
    float explosionForce;

    public void Explode(Vector3 position, float force)
    {
        exploded = true;
        explosionPosition = position;
        explosionForce = force;
    }
}
