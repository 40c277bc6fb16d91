/*
 * Drives a light and a heavy particle system, plus a mesh emitter, from one strength value split
 * at m_heavyStrengthThreshold. BeginTransition sorts the move into one of four kinds and fixes the
 * endpoints of the heavy system's alpha fade. Update then rescales strength into each system's own
 * 0–1 range every frame. It uses the stored kind and the progress value to keep the outgoing side
 * emitting until progress reaches 1. BeginTransition has to run before Update for the fade to
 * match the current move, and Initialize, OnActivate and OnDeactivate are left to subclasses.
 */
using Game.GameData;
using UnityEngine;

public abstract class DynamicBiParticleSystem
{
    private enum TransitionType { LightToLight, LightToHeavy, HeavyToLight, HeavyToHeavy };

    protected DynamicParticleSystem m_lightParticleSystem;
    protected DynamicParticleSystem m_heavyParticleSystem;
    protected DynamicStrengthParticleSystem m_meshEmitterParticleSystem;
    /// <summary>
    /// Below this value strength counts as light and is scaled by strength / threshold; at or above
    /// it, strength counts as heavy and is scaled by (strength - threshold) / (1 - threshold). With
    /// a threshold of 0.6, a strength of 0.3 gives the light system 0.5, and a strength of 0.8
    /// gives the heavy system 0.5.
    /// </summary>
    protected float m_heavyStrengthThreshold;

    private TransitionType m_transitionType;
    private float m_transitionAlphaStart;
    /// <summary>
    /// Starts at 1, so before any BeginTransition the heavy alpha fade ends at full opacity.
    /// </summary>
    private float m_transitionAlphaEnd = 1f;

    public virtual void BeginTransition(float startStrength, float goalStrength)
    {
        // Each strength is compared with the threshold separately. The fade end is 1 whenever the
        // goal is heavy and 0 whenever the goal is light.
        if (startStrength < m_heavyStrengthThreshold)
        {
            if (goalStrength >= m_heavyStrengthThreshold)
            {
                m_transitionType = TransitionType.LightToHeavy;
                m_transitionAlphaEnd = 1f;
            }
            else
            {
                m_transitionType = TransitionType.LightToLight;
                m_transitionAlphaEnd = 0f;
            }
        }
        else
        {
            if (goalStrength < m_heavyStrengthThreshold)
            {
                m_transitionType = TransitionType.HeavyToLight;
                m_transitionAlphaEnd = 0f;
            }
            else
            {
                m_transitionType = TransitionType.HeavyToHeavy;
                m_transitionAlphaEnd = 1f;
            }
        }

        // With no change in strength there is nothing to fade, so the start snaps to the end.
        // Otherwise the fade starts from the heavy system's current alpha, so an interrupted
        // transition carries on from where it stood instead of jumping.
        if (startStrength == goalStrength)
        {
            m_transitionAlphaStart = m_transitionAlphaEnd;
        }
        else
        {
            m_transitionAlphaStart = m_heavyParticleSystem.Alpha;
        }
    }

    public virtual void Update(bool isActive, float strength, float goalStrength, float progress)
    {
        if (isActive)
        {
            if (strength < m_heavyStrengthThreshold)
            {
                m_lightParticleSystem.UpdateActive(strength / m_heavyStrengthThreshold, 1f);
            }
            else
            {
                // During a transition that is not heavy to heavy, the light system stays at full
                // rate so it does not cut out mid-fade. After that it winds down through
                // UpdateInactive.
                if (progress < 1f && m_transitionType != TransitionType.HeavyToHeavy)
                {
                    m_lightParticleSystem.UpdateActive(1f, 1f);
                }
                else
                {
                    m_lightParticleSystem.UpdateInactive();
                }
            }

            // Example: with a start of 0.2, an end of 1 and progress 0.5, the alpha is 0.6.
            float alpha = Mathf.Lerp(m_transitionAlphaStart, m_transitionAlphaEnd, progress);

            if (strength >= m_heavyStrengthThreshold)
            {
                m_heavyParticleSystem.UpdateActive((strength - m_heavyStrengthThreshold) / (1f - m_heavyStrengthThreshold), alpha);
            }
            else
            {
                // The mirror of the light case: below the threshold the heavy system keeps full
                // rate with the fading alpha until progress reaches 1, except in a light-to-light
                // move.
                if (progress < 1f && m_transitionType != TransitionType.LightToLight)
                {
                    m_heavyParticleSystem.UpdateActive(1f, alpha);
                }
                else
                {
                    m_heavyParticleSystem.UpdateInactive();
                }
            }
            
            if (strength < m_heavyStrengthThreshold)
            {
                // The mesh emitter uses rate band 0 below the threshold and band 1 at or above it,
                // with strength rescaled the same way as for the light and heavy systems.
                m_meshEmitterParticleSystem.UpdateActive(0, strength / m_heavyStrengthThreshold, 1f);
            }
            else
            {
                m_meshEmitterParticleSystem.UpdateActive(1, (strength - m_heavyStrengthThreshold) / (1f - m_heavyStrengthThreshold), 1f);
            }
        }
        else
        {
            // When not active, all three systems stop emitting, and each switches off once its
            // particles are gone.
            m_lightParticleSystem.UpdateInactive();
            m_heavyParticleSystem.UpdateInactive();
            m_meshEmitterParticleSystem.UpdateInactive();
        }
    }

    public virtual string GetDebugInfo()
    {
        // Counts and rates are listed in the order light, heavy, mesh.
        return "\nParticle Counts - " + m_lightParticleSystem.ParticleCount + ", " + m_heavyParticleSystem.ParticleCount + ", " + m_meshEmitterParticleSystem.ParticleCount
            + "\nRates - " + m_lightParticleSystem.EmissionRate + ", " + m_heavyParticleSystem.EmissionRate + ", " + m_meshEmitterParticleSystem.EmissionRate;
    }

    public abstract void Initialize();
    public abstract void OnActivate();
    public abstract void OnDeactivate();
}
