/*
 * Sets up rain as three tiers of particle groups plus a mesh emitter, and ties it to the rain
 * audio event. InitializeSettings reads the rain VFX settings from global game data and must run
 * before InitializeEffects, which builds the groups from the scene's RainEffects using those
 * rates. The light tier has one system, moderate has two and heavy has three. The extra drop and
 * mist systems use their authored emission rate as both minimum and maximum, so only each tier's
 * main system scales with strength. Update runs the base tier logic and then passes the raw
 * strength to audio.
 */
using Game.GameData;
using UnityEngine;

public class DynamicRain : DynamicTriParticleSystem
{
    PrecipitationVFXSettingsStruct m_rainVfxSettings;

    public override void InitializeSettings()
    {
        m_rainVfxSettings = GlobalGameSettingsGameData.Instance.PrecipitationSettings.RainSettings.VFXSettings;
    }

    public override void InitializeEffects(WeatherEffects weatherEffects)
    {
        // Everything is reset first, so a missing WeatherEffects or missing systems leave the
        // tiers null. The base Update returns early if any of the three tiers is null, so an
        // incomplete set disables rain particles entirely.
        m_lightParticleSystems = null;
        m_moderateParticleSystems = null;
        m_heavyParticleSystems = null;
        m_meshEmitterParticleSystem = null;

        if (weatherEffects != null)
        {
            RainEffects rainEffects = weatherEffects.Precipitation.RainEffects;

            if (rainEffects.LightParticleSystem != null)
            {
                m_lightParticleSystems = new DynamicParticleSystems(
                        new DynamicParticleSystem(
                            rainEffects.LightParticleSystem,
                            m_rainVfxSettings.LightPrecipitationMinEmissionRate,
                            m_rainVfxSettings.LightPrecipitationMaxEmissionRate)
                        );
            }

            // A tier is built only when all of its systems exist. The drop system's current
            // constantMax is read once here and held fixed from then on.
            if (rainEffects.ModerateParticleSystem != null && rainEffects.ModerateDropsParticleSystem != null)
            {
                m_moderateParticleSystems = new DynamicParticleSystems(
                        new DynamicParticleSystem(
                            rainEffects.ModerateParticleSystem,
                            m_rainVfxSettings.ModeratePrecipitationMinEmissionRate,
                            m_rainVfxSettings.ModeratePrecipitationMaxEmissionRate),
                        new DynamicParticleSystem(
                            rainEffects.ModerateDropsParticleSystem,
                            rainEffects.ModerateDropsParticleSystem.emission.rateOverTime.constantMax,
                            rainEffects.ModerateDropsParticleSystem.emission.rateOverTime.constantMax)
                        );
            }

            if (rainEffects.HeavyParticleSystem != null && rainEffects.HeavyDropsParticleSystem != null && rainEffects.HeavyMistParticleSystem != null)
            {
                m_heavyParticleSystems = new DynamicParticleSystems(
                        new DynamicParticleSystem(
                            rainEffects.HeavyParticleSystem,
                            m_rainVfxSettings.HeavyPrecipitationMinEmissionRate,
                            m_rainVfxSettings.HeavyPrecipitationMaxEmissionRate),
                        new DynamicParticleSystem(
                            rainEffects.HeavyDropsParticleSystem,
                            rainEffects.HeavyDropsParticleSystem.emission.rateOverTime.constantMax,
                            rainEffects.HeavyDropsParticleSystem.emission.rateOverTime.constantMax),
                        new DynamicParticleSystem(
                            rainEffects.HeavyMistParticleSystem,
                            rainEffects.HeavyMistParticleSystem.emission.rateOverTime.constantMax,
                            rainEffects.HeavyMistParticleSystem.emission.rateOverTime.constantMax)
                        );
            }

            if (rainEffects.MeshParticleSystem != null)
            {
                // The three bands are given in light, moderate, heavy order; the base class picks
                // a band by strength type minus 1.
                m_meshEmitterParticleSystem = new DynamicStrengthParticleSystem(
                    rainEffects.MeshParticleSystem,
                    new Vector2(m_rainVfxSettings.LightMeshPrecipitationMinEmissionRate, m_rainVfxSettings.LightMeshPrecipitationMaxEmissionRate),
                    new Vector2(m_rainVfxSettings.ModerateMeshPrecipitationMinEmissionRate, m_rainVfxSettings.ModerateMeshPrecipitationMaxEmissionRate),
                    new Vector2(m_rainVfxSettings.HeavyMeshPrecipitationMinEmissionRate, m_rainVfxSettings.HeavyMeshPrecipitationMaxEmissionRate)
                    );
            }
        }
    }

    public override void Update(bool isActive, float strength, float goalStrength, float progress)
    {
        base.Update(isActive, strength, goalStrength, progress);

        if (isActive)
        {
            // Audio strength is sent only while active; shutting the sound off is left to
            // OnDeactivate.
            WeatherAudioManager.Instance.UpdateEventStrength(WeatherAudioManager.EventType.Rain, strength);
        }
    }

    public override void OnActivate()
    {
        WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Rain, WeatherAudioManager.EventAction.Activate);
    }

    public override void OnDeactivate()
    {
        WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Rain, WeatherAudioManager.EventAction.Deactivate);
    }
}
