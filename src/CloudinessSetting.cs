/*
 * Builds a cloud state from a CloudinessComponent and the wind setting, reading values from the
 * global cloudiness strength presets. Density is set first, and intensity, water intensity and
 * edge softness are copied from whichever preset has the nearest density. Speed comes from a
 * custom value, from the wind, or from a preset. The nested transition lerps the numeric values
 * from start to goal. Its duration is set by the largest change, measured against the Heavy
 * preset.
 */
using Game.GameData;
using UnityEngine;

public class CloudinessSetting : WeatherPropertySetting<CloudinessSetting>
{
    private WeatherStrengthType m_strengthType;
    private CloudSpeedType m_speedType;
    private float m_cloudDensity;
    private float m_cloudIntensity;
    private float m_cloudWaterIntensity;
    private float m_edgeSoftness;
    private float m_speed;

    public override bool IsActive { get { return m_strengthType != WeatherStrengthType.Inactive; } }

    public float Density { get { return m_cloudDensity; } }
    public float Intensity { get { return m_cloudIntensity; } }
    public float WaterIntensity { get { return m_cloudWaterIntensity; } }
    public float EdgeSoftness { get { return m_edgeSoftness; } }
    public float Speed { get { return m_speed; } }

    public void Initialize (CloudinessComponent cloudinessComponent, WindSetting windSetting)
    {
        m_strengthType = cloudinessComponent.CloudStrength;

        // Custom keeps the component's own density. Any other category indexes the preset array by
        // its enum value.
        if (m_strengthType == WeatherStrengthType.Custom)
        {
            m_cloudDensity = cloudinessComponent.CloudDensity;
        }
        else
        {
            m_cloudDensity = GetDensity (m_strengthType);
        }

        // These three must run after density is assigned, because each one picks the preset
        // nearest to m_cloudDensity. A custom density therefore still takes preset intensities.
        m_cloudIntensity = GetIntensityFromDensityStrength ();
        m_cloudWaterIntensity = GetWaterIntensityFromDensityStrength ();
        m_edgeSoftness = GetEdgeSoftnessFromDensityStrength ();

        m_speedType = cloudinessComponent.CloudSpeedType;

        // MatchWindSpeed finds the wind's nearest strength category and uses the cloud preset
        // speed at that index, not a wind speed value itself.
        if (m_speedType == CloudSpeedType.Custom)
        {
            m_speed = cloudinessComponent.CloudSpeed;
        }
        else if (m_speedType == CloudSpeedType.MatchWindSpeed)
        {
            m_speed = GetSpeedFromWind (windSetting);
        }
        else
        {
            m_speed = GetSpeed (m_speedType);
        }
    }

    private float GetIntensityFromDensityStrength ()
    {
        var strengthType = GetClosestDensityStrengthType ();
        var settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)strengthType];
        return settings.Intensity;
    }

    private float GetWaterIntensityFromDensityStrength ()
    {
        var strengthType = GetClosestDensityStrengthType ();
        var settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)strengthType];
        return settings.WaterIntensity;
    }

    private float GetEdgeSoftnessFromDensityStrength ()
    {
        var strengthType = GetClosestDensityStrengthType ();
        var settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)strengthType];
        return settings.EdgeSoftness;
    }

    private static float GetSpeedFromWind (WindSetting windSetting)
    {
        var strengthType = windSetting.GetClosestStrengthType ();
        var settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)strengthType];
        return settings.Speed;
    }

    /// <summary>
    /// Strict less-than keeps the first of two equally close presets. For example, density 0.5
    /// between presets of 0.3 and 0.7 picks the 0.3 entry. The winning index is cast straight to a
    /// strength category, so preset order must follow the enum order.
    /// </summary>
    private WeatherStrengthType GetClosestDensityStrengthType ()
    {
        var strengthSettings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings;

        int closestIndex = -1;
        float closestDistance = float.MaxValue;

        for (int index = 0; index < strengthSettings.Length; ++index)
        {
            float distance = Mathf.Abs (m_cloudDensity - strengthSettings [index].Density);
            if (distance < closestDistance)
            {
                closestIndex = index;
                closestDistance = distance;
            }
        }

        return (WeatherStrengthType)closestIndex;
    }

    private static float GetDensity (WeatherStrengthType strengthType)
    {
        var settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)strengthType];
        return settings.Density;
    }

    private static float GetSpeed (CloudSpeedType speedType)
    {
        // Speed types sit one above the preset index: a speed type whose value is 2 reads preset
        // entry 1.
        var settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)speedType - 1];
        return settings.Speed;
    }

    public override void CopyFrom (CloudinessSetting toCopy)
    {
        m_strengthType = toCopy.m_strengthType;
        m_cloudDensity = toCopy.m_cloudDensity;
        m_cloudIntensity = toCopy.m_cloudIntensity;
        m_edgeSoftness = toCopy.m_edgeSoftness;
        m_cloudWaterIntensity = toCopy.m_cloudWaterIntensity;
        m_speedType = toCopy.m_speedType;
        m_speed = toCopy.m_speed;
    }

    protected override bool Equals (CloudinessSetting other)
    {
        if (!IsActive && !other.IsActive)
        {
            return true;
        }

        // When both settings follow the wind, only density decides. Intensity, water intensity and
        // edge softness are never compared, because Initialize derives them from density.
        if (m_speedType == CloudSpeedType.MatchWindSpeed && other.m_speedType == CloudSpeedType.MatchWindSpeed)
        {
            return m_cloudDensity == other.m_cloudDensity;
        }

        return m_cloudDensity == other.m_cloudDensity &&
                m_speed == other.m_speed;
    }

    public class CloudinessTransition : WeatherPropertyTransition<CloudinessSetting>
    {
        protected override void InitializeTransition ()
        {
            // Only an active goal hands over its strength and speed categories at once. Fading to
            // inactive keeps the current categories while the values fall.
            if (m_goalSetting.IsActive)
            {
                m_currentSetting.m_strengthType = m_goalSetting.m_strengthType;
                m_currentSetting.m_speedType = m_goalSetting.m_speedType;
            }
        }

        protected override float GetRequiredTransitionTime ()
        {
            // Each change is taken as a fraction of the Heavy preset's value and scaled by the
            // shared transition time, and the slowest property wins. Example: density 0.2 to 0.6,
            // with a Heavy density of 0.8 and a transition time of 30, gives 0.5 × 30 = 15. Edge
            // softness is lerped but does not affect the duration.
            var storm = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings [(int)WeatherStrengthType.Heavy];

            float stormDensity = storm.Density;
            float stormIntensity = storm.Intensity;
            float stormWaterIntensity = storm.WaterIntensity;
            float stormSpeed = storm.Speed;

            float transitionTime = GlobalGameSettingsGameData.Instance.CloudinessSettings.TransitionTime;

            float densityChangeTime = Mathf.Abs ((m_goalSetting.m_cloudDensity - m_startSetting.m_cloudDensity) / stormDensity);
            float densityTime = densityChangeTime * transitionTime;

            float intensityChangeTime = Mathf.Abs ((m_goalSetting.m_cloudIntensity - m_startSetting.m_cloudIntensity) / stormIntensity);
            float intensityTime = intensityChangeTime * transitionTime;

            float waterIntensityChangeTime = Mathf.Abs ((m_goalSetting.m_cloudWaterIntensity - m_startSetting.m_cloudWaterIntensity) / stormWaterIntensity);
            float waterIntensityTime = waterIntensityChangeTime * transitionTime;

            float speedChangeTime = Mathf.Abs ((m_goalSetting.m_speed - m_startSetting.m_speed) / stormSpeed);
            float speedTime = speedChangeTime * transitionTime;

            return Mathf.Max (new float[]{ densityTime, intensityTime, waterIntensityTime, speedTime });
        }

        protected override void UpdateTransition (float progress)
        {
            // Mathf.Lerp clamps progress to 0..1, so every value ends exactly on the goal.
            m_currentSetting.m_cloudDensity = Mathf.Lerp (m_startSetting.m_cloudDensity, m_goalSetting.m_cloudDensity, progress);
            m_currentSetting.m_cloudIntensity = Mathf.Lerp (m_startSetting.m_cloudIntensity, m_goalSetting.m_cloudIntensity, progress);
            m_currentSetting.m_cloudWaterIntensity = Mathf.Lerp (m_startSetting.m_cloudWaterIntensity, m_goalSetting.m_cloudWaterIntensity, progress);
            m_currentSetting.m_edgeSoftness = Mathf.Lerp (m_startSetting.m_edgeSoftness, m_goalSetting.m_edgeSoftness, progress);
            m_currentSetting.m_speed = Mathf.Lerp (m_startSetting.m_speed, m_goalSetting.m_speed, progress);
        }
    }
}
