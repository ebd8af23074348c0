/*
 * Advances the particle system by unscaled time while time scale is below 0.01.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
    public ParticleSystem ps;

    void Update()
    {
        if (Time.timeScale < 0.01f)
        {
            ps.Simulate(Time.unscaledDeltaTime, true, false);
        }

    }
}
