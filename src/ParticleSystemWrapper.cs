/*
 * Gives a ParticleSystem simple properties for particle count, start-colour alpha, emission rate
 * and whether its GameObject is active. Unity's main and emission modules are structs, so the
 * setters copy the module, change its gradient or curve, and assign it back.
 */
using UnityEngine;

public class ParticleSystemWrapper
{
    protected ParticleSystem m_particleSystem;

    public int ParticleCount
    {
        get { return m_particleSystem.particleCount; }
    }

    public float Alpha
    {
        get
		{
			var m_particleSystem = this.m_particleSystem;
			// A missing system, or one whose GameObject is switched off, reads as alpha 0, so a
			// group that is switched on fades in from 0 under the max-based alpha in
			// DynamicTriParticleSystem.
			if (m_particleSystem == null ||
		    	!m_particleSystem.gameObject.activeSelf)
			{
				return 0f;
			}

			// Reads only the gradient's single colour, not any min/max or gradient mode.
			return m_particleSystem.main.startColor.color.a;
        }
        set
		{
			var m_particleSystem = this.m_particleSystem;

			var mainModule = m_particleSystem.main;

			var mainMinMaxGradient = m_particleSystem.main.startColor;
			{
				var color = mainMinMaxGradient.color;
				color.a = value;
				mainMinMaxGradient.color = color;

				// Assigning the gradient back through the module is what applies the new alpha to
				// the system.
				mainModule.startColor = mainMinMaxGradient;
			}
        }
    }

    public float EmissionRate
    {
        get
		{
			// Reads only the upper constant of the rate curve, which is the same value the setter
			// writes.
			return m_particleSystem.emission.rateOverTime.constantMax;
        }
        set
		{
			var m_particleSystem = this.m_particleSystem;

			var emissionModule = m_particleSystem.emission;

			var minMaxCurve = emissionModule .rateOverTime;
			minMaxCurve.constantMax = value;

			emissionModule.rateOverTime = minMaxCurve;
        }
    }

    public bool Active
    {
        get
		{
			var m_particleSystem = this.m_particleSystem;
			// Unity objects convert to false when null or destroyed, so either case reads as
			// inactive.
			return m_particleSystem ? m_particleSystem.gameObject.activeSelf : false;
        }
        set
		{
			var m_particleSystem = this.m_particleSystem;
			// There is no null check here; DynamicParticleSystem checks m_particleSystem before it
			// calls this.
			m_particleSystem.gameObject.SetActive(value);
        }
    }
    
    public ParticleSystemWrapper(ParticleSystem particleSystem)
    {
        m_particleSystem = particleSystem;
    }
}
