/*
 * Mirrors the colour-levels weather setting onto a DayNightRender taken from the scene's
 * WeatherEffects. Each Update switches the component's GameObject to match IsActive and, while the
 * setting is active, copies the light colours and intensities for day, dusk, night and dawn.
 * InitializeEffects has to supply the component first, and without one Update does nothing.
 */
using Game.GameData;

public class DynamicPostProcessColorLevels : DynamicWeatherProperty<PostProcessColorLevelsSetting, PostProcessColorLevelsSetting.PostProcessColorLevelsTransition>
{
    private Game.DayNightRender m_colorLevels;

    protected override void InitializeSettings()
    {
    }

    public override void InitializeEffects(WeatherEffects weatherEffects)
    {
        // Cleared first, so a null WeatherEffects leaves no reference from a previous call.
        m_colorLevels = null;

        if (weatherEffects != null)
        {
            m_colorLevels = weatherEffects.ColorLevels;
        }
    }

    public override void Update()
    {
        if (m_colorLevels == null)
        {
            return;
        }

        // SetActive is called only when the state actually differs.
        if (m_colorLevels.gameObject.activeSelf != IsActive)
        {
            m_colorLevels.gameObject.SetActive(IsActive);
        }

        // While inactive, the component keeps the last values it was given.
        if (m_settings.IsActive)
        {
            m_colorLevels.lightColorDay = m_settings.LightColorDay;
            m_colorLevels.lightColorDusk = m_settings.LightColorDusk;
            m_colorLevels.lightColorNight = m_settings.LightColorNight;
            m_colorLevels.lightColorDawn = m_settings.LightColorDawn;
            m_colorLevels.lightIntensityDay = m_settings.LightIntensityDay;
            m_colorLevels.lightIntensityDusk = m_settings.LightIntensityDusk;
            m_colorLevels.lightIntensityNight = m_settings.LightIntensityNight;
            m_colorLevels.lightIntensityDawn = m_settings.LightIntensityDawn;
        }
    }

    protected override string GetActiveDebugInfo()
    {
        return "Active, Color Levels " + (m_colorLevels != null ? "Found" : "Not Found");
    }
}
