/*
 * Exposes a public method that destroys this object's parent GameObject, taking this child with
 * it.
 */
using UnityEngine;

public class HearthDestroyer : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(transform.parent.gameObject);
    }
}
