/*
 * Cross-fades between light, moderate and heavy particle groups and drives a mesh emitter with one
 * rate band per tier. BeginTransition records the start and goal tiers both as group references
 * and as zero-based indices. Each Update fades the start group out and the goal group in by
 * progress, switches the mesh emitter over in the second half of the progress, and winds down
 * every group not involved. If any of the three groups is missing, Update does nothing at all.
 */
using Game.GameData;
using UnityEngine;

public abstract class DynamicTriParticleSystem
{
    protected DynamicParticleSystems m_lightParticleSystems;
    protected DynamicParticleSystems m_moderateParticleSystems;
    protected DynamicParticleSystems m_heavyParticleSystems;
    protected DynamicStrengthParticleSystem m_meshEmitterParticleSystem;

    private int m_startStrength;
    private int m_goalStrength;
    private DynamicParticleSystems m_startParticleSystems;
    private DynamicParticleSystems m_goalParticleSystems;
    /// <summary>
    /// The mesh emitter holds off until progress passes this point. Example: progress 0.75 gives
    /// meshProgress (0.75 - 0.5) / 0.5 = 0.5.
    /// </summary>
    private float m_meshEmitterRequiredProgress = 0.5f;

    public virtual void BeginTransition(WeatherStrengthType startStrength, WeatherStrengthType goalStrength)
    {
        // A strength type is mapped to a mesh band index by subtracting 1; an enum value of 0
        // becomes -1, which the mesh logic below treats as having no band.
        m_startStrength = (int)startStrength - 1;
        m_goalStrength = (int)goalStrength - 1;

        m_startParticleSystems = GetParticleSystem(startStrength);
        m_goalParticleSystems = GetParticleSystem(goalStrength);
    }

    private DynamicParticleSystems GetParticleSystem(WeatherStrengthType strengthType)
    {
        switch (strengthType)
        {
            case WeatherStrengthType.Light:
                return m_lightParticleSystems;
            case WeatherStrengthType.Moderate:
                return m_moderateParticleSystems;
            case WeatherStrengthType.Heavy:
                return m_heavyParticleSystems;
        }

        // Any value other than the three tiers has no group.
        return null;
    }

    public virtual void Update(bool isActive, float strength, float goalStrength, float progress)
    {
        if (m_lightParticleSystems == null || m_moderateParticleSystems == null || m_heavyParticleSystems == null)
        {
            return;
        }

        if (isActive)
        {
            if (progress < 1f)
            {
                // When start and goal are the same group, it runs at full rate and its alpha only
                // rises toward progress, never falling.
                if (m_startParticleSystems == m_goalParticleSystems)
                {
                    if (m_goalParticleSystems != null)
                    {
                        m_goalParticleSystems.UpdateActive(1f, Mathf.Max(progress, m_goalParticleSystems.Alpha));
                    }
                }
                else
                {
                    if (m_startParticleSystems != null)
                    {
                        // Example: at progress 0.3 the start group emits at 0.7 strength, and its
                        // alpha is capped at 0.7 without ever rising.
                        m_startParticleSystems.UpdateActive(1f - progress, Mathf.Min(1f - progress, m_startParticleSystems.Alpha));
                    }

                    if (m_goalParticleSystems != null)
                    {
                        m_goalParticleSystems.UpdateActive(progress, Mathf.Max(progress, m_goalParticleSystems.Alpha));
                    }
                }
            }
            else
            {
                // Once the transition is finished, the start group winds down unless it is also
                // the goal.
                if (m_startParticleSystems != null && m_startParticleSystems != m_goalParticleSystems)
                {
                    m_startParticleSystems.UpdateInactive();
                }

                if (m_goalParticleSystems != null)
                {
                    m_goalParticleSystems.UpdateActive(1f, 1f);
                }                
            }

            if (m_meshEmitterParticleSystem != null)
            {
                float meshProgress = 0f;

                if (progress > m_meshEmitterRequiredProgress)
                {
                    meshProgress = (progress - m_meshEmitterRequiredProgress) / (1f - m_meshEmitterRequiredProgress);
                }

                // The cases are: ending on no band switches the emitter off; coming from no band
                // ramps it in on the goal band; going to no band ramps it out on the start band;
                // tier to tier uses the goal band at full rate straight away.
                if (progress >= 1f && m_goalStrength == -1)
                {
                    m_meshEmitterParticleSystem.UpdateInactive();
                }
                else if (m_startStrength == -1 && m_goalStrength != -1)
                {
                    m_meshEmitterParticleSystem.UpdateActive(m_goalStrength, meshProgress, 1f);
                }
                else if (m_goalStrength == -1 && m_startStrength != -1)
                {
                    m_meshEmitterParticleSystem.UpdateActive(m_startStrength, 1f - meshProgress, 1f);
                }
                else if (m_goalStrength != -1)
                {
                    m_meshEmitterParticleSystem.UpdateActive(m_goalStrength, 1f, 1f);
                }
                else
                {
                    m_meshEmitterParticleSystem.UpdateInactive();
                }
            }

            // Every group not involved is wound down each frame, so one left over from an
            // interrupted transition still clears.
            UpdateInactiveParticleSystems();
        }
        else
        {
            m_lightParticleSystems.UpdateInactive();
            m_moderateParticleSystems.UpdateInactive();
            m_heavyParticleSystems.UpdateInactive();

            if (m_meshEmitterParticleSystem != null)
            {
                m_meshEmitterParticleSystem.UpdateInactive();
            }
        }
    }

    private void UpdateInactiveParticleSystems()
    {
        if (m_lightParticleSystems != m_startParticleSystems && m_lightParticleSystems != m_goalParticleSystems)
        {
            m_lightParticleSystems.UpdateInactive();
        }

        if (m_moderateParticleSystems != m_startParticleSystems && m_moderateParticleSystems != m_goalParticleSystems)
        {
            m_moderateParticleSystems.UpdateInactive();
        }

        if (m_heavyParticleSystems != m_startParticleSystems && m_heavyParticleSystems != m_goalParticleSystems)
        {
            m_heavyParticleSystems.UpdateInactive();
        }        
    }

    public virtual string GetDebugInfo()
    {
        return "\n Light Particle Systems";
    }

    public abstract void InitializeSettings();
    public abstract void InitializeEffects(WeatherEffects weatherEffects);
    public abstract void OnActivate();
    public abstract void OnDeactivate();
}
