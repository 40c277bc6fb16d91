/*
 * Applies the wind setting to a scene WindZone, an ocean wave spectrum and the wind audio event,
 * and keeps a list of all WindZones for a custom force calculation. Each Update rebuilds the
 * direction vector from the angle, pushes strength, turbulence and rotation to the main zone, and
 * scales the ocean wind speed. While active it also sends strength and angle to audio.
 * SimulateWindZones adds up the pull of all active zones at a point, treating directional zones as
 * uniform and giving other zones a falloff with distance. InitializeEffects reads the angle, so it
 * follows InitializeSettings.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

public class DynamicWind : DynamicWeatherProperty<WindSetting, WindSetting.WindTransition>
{
    private WindZone m_windZone;
    /// <summary>
    /// A unit vector in the XZ plane built from the angle in radians.
    /// </summary>
    private Vector3 m_direction;
    private OceanEffects m_ocean;
    private List<WindZone> m_windZones = new List<WindZone>();

    public float Strength
    {
        get { return m_settings.Strength; }
    }

    public float Turbulence
    {
        get { return m_settings.Turbulence; }
    }

    public float OceanWindSpeed
    {
        get { return m_settings.OceanWindSpeed; }
    }

    public Vector3 Direction
    {
        get { return m_direction; }
    }

    public float Angle
    {
        get { return m_settings.Angle; }
    }

    public List<WindZone> WindZones
    {
        get { return m_windZones; }
    }

    protected override void InitializeSettings()
    {
    }

    public override void InitializeEffects(WeatherEffects weatherEffects)
    {
        CalculateDirection();
        InitializeWindZone(weatherEffects);
        InitializeOcean(weatherEffects);
    }

    private void InitializeWindZone(WeatherEffects weatherEffects)
    {
        m_windZone = null;

        if (weatherEffects != null)
        {
            m_windZone = weatherEffects.WindZone;
        }

        // The list is rebuilt from every WindZone that ResourceManager finds, and the weather zone
        // is appended if it is not already included.
        m_windZones.Clear();

        WindZone[] windZone = Game.ResourceManager.FindObjectsOfType<WindZone>();

        m_windZones.AddRange(windZone);

        if (m_windZone != null)
        {
            if (m_windZones.Contains(m_windZone) == false)
            {
                m_windZones.Add(m_windZone);
            }

            // The weather zone is forced to directional mode with a pulse magnitude of 1.
            m_windZone.mode = WindZoneMode.Directional;
            m_windZone.windPulseMagnitude = 1f;

            UpdateWindZone();
        }
    }

    private void InitializeOcean(WeatherEffects weatherEffects)
    {
        m_ocean = null;

        if (weatherEffects != null)
        {
            m_ocean = weatherEffects.Ocean;
        }
        
        if (m_ocean != null)
        {
            UpdateOcean();
        }
    }

    public override void Update()
    {
        CalculateDirection();
        UpdateWindZone();
        UpdateOcean();

        if (IsActive)
        {
            // Strength is divided by 3 before it reaches audio; a strength of 1.5 becomes 0.5. The
            // angle is passed as stored, in radians.
            WeatherAudioManager.Instance.UpdateEventStrength(WeatherAudioManager.EventType.Wind, Strength / 3f);
            WeatherAudioManager.Instance.UpdateEventDirection(WeatherAudioManager.EventType.Wind, Angle);
        }
    }

    private void CalculateDirection()
    {
        // Example: an angle of 0 gives (1, 0, 0), and an angle of π/2 gives (0, 0, 1).
        m_direction = new Vector3(Mathf.Cos(m_settings.Angle), 0f, Mathf.Sin(m_settings.Angle));
    }

    private void UpdateWindZone()
    {
        if (m_windZone == null)
        {
            return;
        }

        if (m_windZone.gameObject.activeSelf != IsActive)
        {
            m_windZone.gameObject.SetActive(IsActive);
        }

        m_windZone.windMain = Strength;
        m_windZone.windTurbulence = Turbulence;
        // 57.29578 converts radians to the degrees AngleAxis expects; the zone is turned about the
        // world up axis.
        m_windZone.transform.rotation = Quaternion.AngleAxis(57.29578f * Angle, Vector3.up);
    }

    private void UpdateOcean()
    {
        // A multiplier of 0 skips the write, which leaves the spectrum's own windSpeed untouched.
        if (m_ocean == null || m_ocean.Ocean == null || m_ocean.WaveSpectrum == null || m_ocean.WaveSpectrum.weatherWindSpeedMultiplier == 0f)
        {
            return;
        }

        // Example: an ocean wind speed of 10 with a multiplier of 0.5 sets windSpeed to 5.
        m_ocean.WaveSpectrum.windSpeed = OceanWindSpeed * m_ocean.WaveSpectrum.weatherWindSpeedMultiplier;
    }

    public void SimulateWindZones(Vector3 position, float phaseOffset, float minPulse, out Vector3 force, out float turbulence)
    {
        force = Vector3.zero;
        turbulence = 0f;

        foreach(WindZone windZone in m_windZones)
        {
            if (windZone == null || windZone.gameObject.activeInHierarchy == false)
            {
                continue;
            }

            // The pulse adds three cosines of the phase at relative frequencies 1, 0.375 and 0.05.
            // minPulse blends a constant floor of amp with that varying part. Example: with
            // minPulse 0.5, amp 0.333 and a cosine sum of 1.5, the result is 0.1665 + 0.5 × 0.4995
            // ≈ 0.416.
            float amp = windZone.windPulseMagnitude * 0.333f;
            float windTime = windZone.windPulseFrequency * Mathf.PI * Time.timeSinceLevelLoad;
            float windPhase = windTime + phaseOffset;
            float windPulse = minPulse * amp + (1f - minPulse) * Mathf.Abs((Mathf.Cos(windPhase) + Mathf.Cos(windPhase * 0.375f) + Mathf.Cos(windPhase * 0.05f)) * amp);
            Vector3 direction;
            float power;

            if (windZone.mode == WindZoneMode.Directional)
            {
                // A directional zone pushes along its forward axis at full power wherever the
                // point is.
                direction = windZone.transform.TransformDirection(Vector3.forward);
                power = 1f;
            }
            else
            {
                Vector3 vector = (position - windZone.transform.position);
                float distSqr = vector.sqrMagnitude;
                float radiusSqr = windZone.radius * windZone.radius;

                direction = vector.normalized;
                // Other zones fade as 1 - d²/r². With a radius of 10 and a distance of 5 the power
                // is 0.75, and at or beyond the radius it is 0.
                power = Mathf.Clamp(1f - distSqr / radiusSqr, 0f, 1f);
            }

            power *= windPulse;
            // Each zone's pull is added on, so with no active zones both outputs stay at zero.
            force = force + direction * windZone.windMain * power;
            turbulence = turbulence + windZone.windTurbulence * power;
        }
    }

    protected override void OnActivate()
    {
        WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Wind, WeatherAudioManager.EventAction.Activate);
    }

    protected override void OnDeactivate()
    {
        WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Wind, WeatherAudioManager.EventAction.Deactivate);
    }

    protected override string GetActiveDebugInfo()
    {
        return "Strength - " + Strength.ToString("n2")
            + "\nTurbulence - " + Turbulence.ToString("n2")
            + "\nOcean Wind Speed - " + OceanWindSpeed.ToString("n2")
            + "\nDirection - " + Direction.ToString("n2");
    }
}
