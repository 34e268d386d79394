/*
 * Halves this particle system's emission rate on start when the saved BatterySaving flag is 1.
 */
using UnityEngine;

public class ParticlesSaving : MonoBehaviour
{
    private void Start()
    {
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();
        if (PlayerPrefs.GetInt("BatterySaving") == 1)
        {
            ParticleSystem.EmissionModule emission = particleSystem.emission;
            // The rate is set as a constant, so 20 becomes 10.
            emission.rateOverTime = emission.rateOverTime.constant / 2;
        }
    }
}
