/*
 * Each physics step turns the object's right axis partway toward its Rigidbody velocity, so it
 * faces its flight direction.
 */
using UnityEngine;

public class PhysicBulletController : MonoBehaviour
{
    Rigidbody rb;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        transform.right = Vector3.Slerp(transform.right, rb.velocity.normalized, Time.deltaTime);
    }
}
