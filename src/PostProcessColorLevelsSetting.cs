/*
 * Holds light colours and intensities for day, dusk, night and dawn, used as post-process colour
 * levels. A nested transition blends all eight values between a start snapshot and a goal, over a
 * fixed time taken from the global colour-level settings. Initialize chooses the source parameters
 * by priority. Clouds come first, then precipitation, then air condition, and the weather effects'
 * default set is the fallback. The chosen values are copied into the fields. The setting is always
 * active, so it never triggers the inactive-to-active or active-to-inactive events of the base
 * transition.
 */
using UnityEngine;
using Game;
using Game.GameData;
using System;

public class PostProcessColorLevelsSetting : WeatherPropertySetting<PostProcessColorLevelsSetting>
{
    public class PostProcessColorLevelsTransition : WeatherPropertyTransition<PostProcessColorLevelsSetting>
    {
        /// <summary>
        /// No discrete fields need setting at the start, because every field is blended.
        /// </summary>
        protected override void InitializeTransition()
        {

        }

        /// <summary>
        /// The duration does not depend on how far the values differ, unlike temperature and wind.
        /// </summary>
        protected override float GetRequiredTransitionTime()
        {
            ColorLevelSettingsStruct colorLevelSettings = GlobalGameSettingsGameData.Instance.ColorLevelSettings;
            return colorLevelSettings.TransitionTime;
        }

        protected override void UpdateTransition(float progress)
        {
            // Colours blend per channel. For example, a red channel going from 0 to 1 reads 0.25
            // at progress 0.25.
            m_currentSetting.m_lightColorDay = Color.Lerp(m_startSetting.m_lightColorDay, m_goalSetting.m_lightColorDay, progress);
            m_currentSetting.m_lightColorDusk = Color.Lerp(m_startSetting.m_lightColorDusk, m_goalSetting.m_lightColorDusk, progress);
            m_currentSetting.m_lightColorNight = Color.Lerp(m_startSetting.m_lightColorNight, m_goalSetting.m_lightColorNight, progress);
            m_currentSetting.m_lightColorDawn = Color.Lerp(m_startSetting.m_lightColorDawn, m_goalSetting.m_lightColorDawn, progress);

            // Intensities blend the same way as the colours.
            m_currentSetting.m_lightIntensityDay = Mathf.Lerp(m_startSetting.m_lightIntensityDay, m_goalSetting.m_lightIntensityDay, progress);
            m_currentSetting.m_lightIntensityDusk = Mathf.Lerp(m_startSetting.m_lightIntensityDusk, m_goalSetting.m_lightIntensityDusk, progress);
            m_currentSetting.m_lightIntensityNight = Mathf.Lerp(m_startSetting.m_lightIntensityNight, m_goalSetting.m_lightIntensityNight, progress);
            m_currentSetting.m_lightIntensityDawn = Mathf.Lerp(m_startSetting.m_lightIntensityDawn, m_goalSetting.m_lightIntensityDawn, progress);
        }
    }

    private Color m_lightColorDay;
    private Color m_lightColorDusk;
    private Color m_lightColorNight;
    private Color m_lightColorDawn;
    private float m_lightIntensityDay;
    private float m_lightIntensityDusk;
    private float m_lightIntensityNight;
    private float m_lightIntensityDawn;

    public override bool IsActive
    {
        // Because this is always true, OnActivate fires for this type only on a loaded game, and
        // OnDeactivate never fires.
        get { return true; }
    }

    public Color LightColorDay
    {
        get { return m_lightColorDay; }
    }

    public Color LightColorDusk
    {
        get { return m_lightColorDusk; }
    }

    public Color LightColorNight
    {
        get { return m_lightColorNight; }
    }

    public Color LightColorDawn
    {
        get { return m_lightColorDawn; }
    }

    public float LightIntensityDay
    {
        get { return m_lightIntensityDay; }
    }

    public float LightIntensityDusk
    {
        get { return m_lightIntensityDusk; }
    }

    public float LightIntensityNight
    {
        get { return m_lightIntensityNight; }
    }

    public float LightIntensityDawn
    {
        get { return m_lightIntensityDawn; }
    }

    public void Initialize(CloudinessSetting cloudinessSetting, PrecipitationSetting precipitationSetting, AirConditionSetting airConditionSetting)
    {
        // Starting from null lets the first active source that returns parameters win. A null
        // lookup falls through to the next source.
        DayNightRenderParameters colorLevels = null;

        // With no weather effects, colorLevels stays null and InitializeCopy leaves the fields
        // unchanged.
        if (WeatherManager.Instance.WeatherEffects != null)
        {
            if (colorLevels == null && cloudinessSetting.IsActive)
            {
                // Cloud density is first mapped to the nearest strength tier, and that tier is
                // used for the lookup.
                colorLevels = WeatherManager.Instance.WeatherEffects.Clouds.CloudColorLevels.GetColorLevels(WeatherHelper.GetCloudClosestStrengthType(cloudinessSetting.Density));
            }

            if (colorLevels == null && precipitationSetting.IsActive)
            {
                // Precipitation parameters are keyed by kind and by the tier nearest to the
                // current strength.
                colorLevels = WeatherManager.Instance.WeatherEffects.Precipitation.GetColorLevels(precipitationSetting.Type, WeatherHelper.GetPrecipitationClosestStrengthType(precipitationSetting.Type, precipitationSetting.Strength));
            }

            if (colorLevels == null && airConditionSetting.IsActive)
            {
                colorLevels = WeatherManager.Instance.WeatherEffects.AirConditions.GetColorLevels(airConditionSetting.Type, WeatherHelper.GetAirConditionClosestStrengthType(airConditionSetting.Type, airConditionSetting.Strength));
            }

            // The default set is used when no source is active or when every active source
            // returned null.
            if (colorLevels == null)
            {
                colorLevels = WeatherManager.Instance.WeatherEffects.DefaultColorLevels;
            }
        }

        InitializeCopy(colorLevels);
    }

    private void InitializeCopy(DayNightRenderParameters colorLevels)
    {
        // A null source keeps the previous values. On a new instance those are default colours and
        // zero intensities.
        if (colorLevels == null)
            return;

        m_lightColorDay = colorLevels.lightColorDay;
        m_lightColorDusk = colorLevels.lightColorDusk;
        m_lightColorNight = colorLevels.lightColorNight;
        m_lightColorDawn = colorLevels.lightColorDawn;

        m_lightIntensityDay = colorLevels.lightIntensityDay;
        m_lightIntensityDusk = colorLevels.lightIntensityDusk;
        m_lightIntensityNight = colorLevels.lightIntensityNight;
        m_lightIntensityDawn = colorLevels.lightIntensityDawn;
    }

    public override void CopyFrom(PostProcessColorLevelsSetting toCopy)
    {
        m_lightColorDay = toCopy.m_lightColorDay;
        m_lightColorDusk = toCopy.m_lightColorDusk;
        m_lightColorNight = toCopy.m_lightColorNight;
        m_lightColorDawn = toCopy.m_lightColorDawn;
        m_lightIntensityDay = toCopy.m_lightIntensityDay;
        m_lightIntensityDusk = toCopy.m_lightIntensityDusk;
        m_lightIntensityNight = toCopy.m_lightIntensityNight;
        m_lightIntensityDawn = toCopy.m_lightIntensityDawn;
    }

    protected override bool Equals(PostProcessColorLevelsSetting other)
    {
        // IsActive is always true here, so this early return never happens and all eight values
        // are compared.
        if (!IsActive && !other.IsActive)
            return true;

        return m_lightColorDay == other.m_lightColorDay
            && m_lightColorDusk == other.m_lightColorDusk
            && m_lightColorNight == other.m_lightColorNight
            && m_lightColorDawn == other.m_lightColorDawn
            && m_lightIntensityDay == other.m_lightIntensityDay
            && m_lightIntensityDusk == other.m_lightIntensityDusk
            && m_lightIntensityNight == other.m_lightIntensityNight
            && m_lightIntensityDawn == other.m_lightIntensityDawn;
    }
}
