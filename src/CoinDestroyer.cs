/*
 * Exposes a public method that destroys this object's own GameObject.
 */
using UnityEngine;

public class CoinDestroyer : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(gameObject);
    }

}
