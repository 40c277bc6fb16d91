/*
 * Owns one dynamic object for each of seven weather properties and passes every call to all seven
 * in a fixed order. InitializeSettings binds each object to its setting and its transition,
 * InitializeEffects gives each one the scene's WeatherEffects, and Update advances them each
 * frame. InitializeSettings must come first: DynamicRain builds its particle systems from the
 * settings it read then, and DynamicWind reads its angle during InitializeEffects.
 */
using Game.GameData;

public class DynamicWeather
{
    private DynamicCloudiness m_cloudiness = new DynamicCloudiness();
    private DynamicAirCondition m_airCondition = new DynamicAirCondition();
    private DynamicPrecipitation m_precipitation = new DynamicPrecipitation();
    private DynamicWind m_wind = new DynamicWind();
    private DynamicLightning m_lightning = new DynamicLightning();
    private DynamicTemperature m_temperature = new DynamicTemperature();
    private DynamicPostProcessColorLevels m_postProcessColor = new DynamicPostProcessColorLevels();

    public DynamicCloudiness Clouds
    {
        get { return m_cloudiness; }
    }

    public DynamicAirCondition AirConditions
    {
        get { return m_airCondition; }
    }

    public DynamicPrecipitation Precipitation
    {
        get { return m_precipitation; }
    }

    public DynamicWind Wind
    {
        get { return m_wind; }
    }

    public DynamicLightning Lightning
    {
        get { return m_lightning; }
    }

    public DynamicTemperature Temperature
    {
        get { return m_temperature; }
    }

    public DynamicPostProcessColorLevels PostProcessColor
    {
        get { return m_postProcessColor; }
    }

    /// <summary>
    /// Each setting is paired with the transition field of the same property.
    /// </summary>
    public void InitializeSettings(WeatherSettings weatherSettings, WeatherTransition weatherTransition)
    {
        m_cloudiness.InitializeSettings(weatherSettings.Cloudiness, weatherTransition.CloudTransition);
        m_airCondition.InitializeSettings(weatherSettings.AirCondition, weatherTransition.AirConditionTransition);
        m_precipitation.InitializeSettings(weatherSettings.Precipitation, weatherTransition.PrecipitationTransition);
        m_wind.InitializeSettings(weatherSettings.Wind, weatherTransition.WindTransition);
        m_lightning.InitializeSettings(weatherSettings.Lightning, weatherTransition.LightningTransition);
        m_temperature.InitializeSettings(weatherSettings.Temperature, weatherTransition.TemperatureTransition);
        m_postProcessColor.InitializeSettings(weatherSettings.PostProcessColor, weatherTransition.PostProcessColorTransition);
    }

    /// <summary>
    /// A null WeatherEffects is passed through as it is; each property clears its references in
    /// that case.
    /// </summary>
    public void InitializeEffects(WeatherEffects weatherEffects)
    {
        m_cloudiness.InitializeEffects(weatherEffects);
        m_airCondition.InitializeEffects(weatherEffects);
        m_precipitation.InitializeEffects(weatherEffects);
        m_wind.InitializeEffects(weatherEffects);
        m_lightning.InitializeEffects(weatherEffects);
        m_temperature.InitializeEffects(weatherEffects);
        m_postProcessColor.InitializeEffects(weatherEffects);
    }

    /// <summary>
    /// The properties are updated one after another in the same order as they are initialized.
    /// </summary>
    public void Update()
    {
        m_cloudiness.Update();
        m_airCondition.Update();
        m_precipitation.Update();
        m_wind.Update();
        m_lightning.Update();
        m_temperature.Update();
        m_postProcessColor.Update();
    }
}
