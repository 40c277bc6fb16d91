/*
 * Holds one snapshot of the weather state, split into cloudiness, air condition, precipitation,
 * wind, lightning, temperature and post-process color settings, built from a
 * WeatherConditionGameData. The setting objects are created once and reinitialized in place, so
 * references returned by the properties keep pointing at the live settings after later Initialize
 * calls.
 */
using Game.GameData;

public class WeatherSettings
{
    #region Properties
    public CloudinessSetting Cloudiness
    {
        get
        {
            return m_cloudiness;
        }
    }

    public AirConditionSetting AirCondition
    {
        get
        {
            return m_airCondition;
        }
    }

    public PrecipitationSetting Precipitation
    {
        get
        {
            return m_precipitation;
        }
    }

    public WindSetting Wind
    {
        get
        {
            return m_wind;
        }
    }

    public LightningSetting Lightning
    {
        get
        {
            return m_lightning;
        }
    }

    public TemperatureSetting Temperature
    {
        get
        {
            return m_temperature;
        }
    }

    public PostProcessColorLevelsSetting PostProcessColor
    {
        get
        {
            return m_postProcessColor;
        }
    }

    public bool IsInitialized
    {
        get
        {
            return m_isInitialized;
        } 
    }
    #endregion

    #region Fields
    private bool                    m_isInitialized = false;

    private CloudinessSetting       m_cloudiness = new CloudinessSetting();
    private AirConditionSetting     m_airCondition = new AirConditionSetting();
    private PrecipitationSetting    m_precipitation = new PrecipitationSetting();
    private WindSetting             m_wind = new WindSetting();
    private LightningSetting        m_lightning = new LightningSetting();
    private TemperatureSetting      m_temperature = new TemperatureSetting();
    private PostProcessColorLevelsSetting  m_postProcessColor = new PostProcessColorLevelsSetting();
    #endregion

    public void Initialize(WeatherConditionGameData weatherCondition)
    {
        // Order matters: wind is set up first because cloudiness takes the wind setting, and
        // post-process color comes last because it is given the cloudiness, precipitation and air
        // condition settings.
        m_wind.Initialize(weatherCondition.WindComponent);
        m_cloudiness.Initialize(weatherCondition.CloudinessComponent, m_wind);
        m_airCondition.Initialize(weatherCondition.AirConditionsComponent);
        m_precipitation.Initialize(weatherCondition.PrecipitationComponent);
        m_lightning.Initialize(weatherCondition.LightningComponent);
        m_temperature.Initialize(weatherCondition.TemperatureComponent);
        m_postProcessColor.Initialize(m_cloudiness, m_precipitation, m_airCondition);

        m_isInitialized = true;
	}

	/// <summary>
	/// Only the flag is cleared and the setting values stay. For the current settings, the
	/// manager's next gradual transition therefore applies the condition immediately.
	/// </summary>
	public void Reset()
    {
        m_isInitialized = false;
    }
}
