/*
 * Moves a particle effect along a parabolic arc from startPosition toward endPosition over three
 * seconds, then stops emitting once it falls below its start height and destroys the object 1.5
 * seconds later.
 */
using UnityEngine;

public class ResearchParticles : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;

    bool stop;

    const float durationInSeconds = 3f;
    const float jumpHeight = 20f;
    float a, b;

    float startTime;
    float distance;


    // Start is called before the first frame update
    void Start()
    {
        transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
        distance = Vector3.Distance(startPosition, endPosition);
        // Coefficients of y = a·x² + b·x, which is zero at x = 0 and x = distance and peaks at
        // jumpHeight halfway; e.g. distance 10 gives a = -0.8 and b = 8, so the height at x = 5 is
        // 20.
        a = -4f * jumpHeight / (distance * distance);
        b = 4f * jumpHeight / distance;
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (!stop)
        {
            float speed = distance / durationInSeconds;
            float x = (Time.time - startTime) * speed;
            transform.position += transform.forward * Time.deltaTime * speed;
            transform.position = new Vector3(transform.position.x, (startPosition.y + a * (x * x) + b * x), transform.position.z);
            if (transform.position.y < startPosition.y)
            {
                GetComponent<ParticleSystem>().Stop();
                stop = true;
                Destroy(gameObject, 1.5f);
            }
        }
    }
}
