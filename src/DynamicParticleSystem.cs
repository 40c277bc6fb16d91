/*
 * Wraps a ParticleSystem with an emission-rate range, so that a 0–1 strength maps linearly onto
 * the emission rate while alpha is set directly. Switching off stops emission, but the GameObject
 * is deactivated only once all particles have died.
 */
using UnityEngine;

public class DynamicParticleSystem : ParticleSystemWrapper
{
    protected float m_minRate;
    protected float m_maxRate;

    public DynamicParticleSystem(ParticleSystem particleSystem, float minRate, float maxRate) : base(particleSystem)
    {
        m_minRate = minRate;
        m_maxRate = maxRate;
    }
    
    public void UpdateActive(float strength, float alpha)
    {
        if (m_particleSystem == null)
        {
            return;
        }

        if (Active == false)
        {
            Active = true;
        }

        // Example: with a minimum of 10, a maximum of 50 and a strength of 0.25, the rate is 10 +
        // 40 × 0.25 = 20.
        EmissionRate = m_minRate + (m_maxRate - m_minRate) * strength;
        Alpha = alpha;
    }

    public void UpdateInactive()
    {
        if (m_particleSystem == null)
        {
            return;
        }

        if (Active)
        {
            EmissionRate = 0f;

            // Deactivation waits until no particles remain, so callers keep calling UpdateInactive
            // each frame until the system turns off.
            if (ParticleCount == 0)
            {
                Active = false;
            }
        }
    }
}
