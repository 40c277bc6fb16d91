/*
 * Holds wind state: strength tier, direction mode, angle in radians, strength, turbulence, and an
 * ocean wind speed taken from the nearest strength tier. Initialize takes custom values from the
 * component or preset values from the global per-tier table. It picks a random angle unless the
 * direction is custom. A nested transition sets the tier at its start and interpolates strength,
 * turbulence, ocean speed and angle. Its duration is proportional to the change in strength
 * measured against the Heavy preset.
 */
using System;

using UnityEngine;

using Game.GameData;

public class WindSetting : WeatherPropertySetting<WindSetting>
{
    public class WindTransition : WeatherPropertyTransition<WindSetting>
    {
        protected override void InitializeTransition()
        {
            // When the start is calm, the start snapshot borrows the goal's angle. The angle then
            // holds steady while the strength rises.
            if (!m_startSetting.IsActive)
                m_startSetting.m_angle = m_goalSetting.m_angle;

            if (m_goalSetting.IsActive)
                m_currentSetting.m_strengthType = m_goalSetting.m_strengthType;
        }

        protected override float GetRequiredTransitionTime()
        {
            IndividualWindSettingsStruct highSetting = GlobalGameSettingsGameData.Instance.WindSettings.StrengthSettings[(int)WeatherStrengthType.Heavy];

            WindSettingsStruct settings = GlobalGameSettingsGameData.Instance.WindSettings;
            float transitionTime = settings.TransitionTime;

            // For example, with a Heavy strength of 20, a start of 5, a goal of 15 and a
            // TransitionTime of 30, the duration is |10 / 20| × 30 = 15.
            float totalWind = Mathf.Abs((m_goalSetting.m_strength - m_startSetting.m_strength) / highSetting.Strength);
            return totalWind * transitionTime;
        }

        protected override void UpdateTransition(float progress)
        {
            m_currentSetting.m_strength = Mathf.Lerp(m_startSetting.m_strength, m_goalSetting.m_strength, progress);
            m_currentSetting.m_turbulence = Mathf.Lerp(m_startSetting.m_turbulence, m_goalSetting.m_turbulence, progress);
            m_currentSetting.m_oceanWindSpeed = Mathf.Lerp(m_startSetting.m_oceanWindSpeed, m_goalSetting.m_oceanWindSpeed, progress);
            m_currentSetting.m_angle = Mathf.Lerp(m_startSetting.m_angle, m_goalSetting.m_angle, progress);
        }
    }

    private WeatherStrengthType m_strengthType;
    private WindDirectionType m_directionType;
    private float m_angle;
    private float m_strength;
    private float m_turbulence;
    private float m_oceanWindSpeed;

    public override bool IsActive
    {
        // Activity depends on the strength alone. The tier has no effect.
        get { return m_strength != 0; }
    }

    public float Angle
    {
        get { return m_angle; }
    }

    public float Strength
    {
        get { return m_strength; }
    }

    public float Turbulence
    {
        get { return m_turbulence; }
    }

    public float OceanWindSpeed
    {
        get { return m_oceanWindSpeed; }
    }

    public void Initialize(WindComponent windComponent)
    {
        m_strengthType = windComponent.WindStrengthType;
        m_directionType = windComponent.WindDirectionType;

        if (m_directionType == WindDirectionType.Custom)
        {
            // The component's degrees are offset by 135 and then converted. For example, 225
            // becomes 90 degrees, which is π/2.
            m_angle = Mathf.Deg2Rad * (windComponent.WindDirection - 135);
        }
        else
        {
            // A random angle between 0 and 2π radians.
            m_angle = UnityEngine.Random.Range(0.0f, (Mathf.PI * 2));
        }

        if (m_strengthType == WeatherStrengthType.Custom)
        {
            m_strength = windComponent.WindStrength;
            m_turbulence = windComponent.WindTurbulence;
        }
        else
        {
            WindSettingsStruct settings = GlobalGameSettingsGameData.Instance.WindSettings;
            IndividualWindSettingsStruct setting = settings.StrengthSettings[(int)m_strengthType];
            m_strength = setting.Strength;
            m_turbulence = setting.Turbulence;
        }

        // This must come after the strength is set, because the tier lookup reads m_strength.
        m_oceanWindSpeed = GetOceanWindSpeedFromWindStrength();
    }

    private float GetOceanWindSpeedFromWindStrength()
    {
        WeatherStrengthType level = GetClosestStrengthType();
        return GlobalGameSettingsGameData.Instance.WindSettings.StrengthSettings[(int)level].OceanWindSpeed;
    }

    /// <summary>
    /// Runs a linear scan for the preset whose strength is closest to m_strength. The strict
    /// comparison makes ties go to the lower index. The index is cast straight to the enum, so an
    /// empty table yields -1.
    /// </summary>
    public WeatherStrengthType GetClosestStrengthType()
    {
        IndividualWindSettingsStruct [] settings = GlobalGameSettingsGameData.Instance.WindSettings.StrengthSettings;
        int closestIndex = -1;
        float closestDistance = float.MaxValue;

        for (int i = 0; i < settings.Length; ++i)
        {
            float distance = Mathf.Abs(m_strength - settings[i].Strength);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestIndex = i;
            }
        }

        return (WeatherStrengthType)closestIndex;
    }

    public override void CopyFrom(WindSetting toCopy)
    {
        m_strengthType = toCopy.m_strengthType;
        m_directionType = toCopy.m_directionType;
        m_angle = toCopy.m_angle;
        m_strength = toCopy.m_strength;
        m_turbulence = toCopy.m_turbulence;
        m_oceanWindSpeed = toCopy.m_oceanWindSpeed;
    }

    protected override bool Equals(WindSetting other)
    {
        // Two inactive settings compare equal. Otherwise only strength, turbulence and angle are
        // compared, and tier, direction mode and ocean speed are ignored.
        if (!IsActive && !other.IsActive)
            return true;

        return m_strength == other.m_strength
            && m_turbulence == other.m_turbulence
            && m_angle == other.m_angle;
    }
}
