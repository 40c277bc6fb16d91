/*
 * A particle system with several emission-rate bands, one of which is chosen by index before each
 * active update.
 */
using UnityEngine;

public class DynamicStrengthParticleSystem : DynamicParticleSystem
{
    Vector2[] m_minMaxRates;

    /// <summary>
    /// The first band sets the initial range, so at least one band must be passed.
    /// </summary>
    public DynamicStrengthParticleSystem(ParticleSystem particleSystem, params Vector2[] minMaxRates) : base(particleSystem, minMaxRates[0].x, minMaxRates[0].y)
    {
        m_minMaxRates = minMaxRates;
    }

    public void UpdateActive(int strengthType, float strength, float alpha)
    {
        // x is the minimum and y the maximum; an index outside the bands throws.
        m_minRate = m_minMaxRates[strengthType].x;
        m_maxRate = m_minMaxRates[strengthType].y;

        UpdateActive(strength, alpha);
    }
}
