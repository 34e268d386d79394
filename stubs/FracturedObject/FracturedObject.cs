// Stand-in for the fracture asset's FracturedObject component: Explode does nothing; no chunks fly.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    public void Explode(Vector3 position, float force)
    {
    }
}
