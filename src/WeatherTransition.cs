/// <summary>
/// Groups one transition per weather aspect (cloudiness, air condition, precipitation, wind,
/// lightning, temperature and post-process color) and drives them together. Initialize pairs each
/// aspect of a current and a goal WeatherSettings with a shared rate. Update then steps all seven
/// and reports done only when every one has finished.
/// </summary>
public class WeatherTransition
{
    #region Properties
    public CloudinessSetting.CloudinessTransition CloudTransition
    {
        get
        {
            return m_cloudinessTransition;
        }
    }

    public AirConditionSetting.AirConditionTransition AirConditionTransition
    {
        get
        {
            return m_airConditionTransition;
        }
    }

    public PrecipitationSetting.PrecipitationTransition PrecipitationTransition
    {
        get
        {
            return m_precipitationTransition;
        }
    }

    public WindSetting.WindTransition WindTransition
    {
        get
        {
            return m_windTransition;
        }
    }

    public LightningSetting.LightningTransition LightningTransition
    {
        get
        {
            return m_lightningTransition;
        }
    }

    public TemperatureSetting.TemperatureTransition TemperatureTransition
    {
        get
        {
            return m_temperatureTransition;
        }
    }

    public PostProcessColorLevelsSetting.PostProcessColorLevelsTransition PostProcessColorTransition
    {
        get
        {
            return m_postProcessColorTransition;
        }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Created once and reinitialized for each new weather change, so the transition properties
    /// keep returning the same objects.
    /// </summary>
    private CloudinessSetting.CloudinessTransition              m_cloudinessTransition = new CloudinessSetting.CloudinessTransition();
    private AirConditionSetting.AirConditionTransition          m_airConditionTransition = new AirConditionSetting.AirConditionTransition();
    private PrecipitationSetting.PrecipitationTransition        m_precipitationTransition = new PrecipitationSetting.PrecipitationTransition();
    private WindSetting.WindTransition                          m_windTransition = new WindSetting.WindTransition();
    private LightningSetting.LightningTransition                m_lightningTransition = new LightningSetting.LightningTransition();
    private TemperatureSetting.TemperatureTransition            m_temperatureTransition = new TemperatureSetting.TemperatureTransition();
    private PostProcessColorLevelsSetting.PostProcessColorLevelsTransition  m_postProcessColorTransition = new PostProcessColorLevelsSetting.PostProcessColorLevelsTransition();
    #endregion

    /// <summary>
    /// All seven transitions receive the same rate; WeatherSettingsManager passes 0 for an
    /// immediate change and the caller's rate for a gradual one.
    /// </summary>
    public void Initialize(WeatherSettings currentSettings, WeatherSettings goalSettings, float transitionRate)
    {
        m_cloudinessTransition.Initialize(currentSettings.Cloudiness, goalSettings.Cloudiness, transitionRate);
        m_airConditionTransition.Initialize(currentSettings.AirCondition, goalSettings.AirCondition, transitionRate);
        m_precipitationTransition.Initialize(currentSettings.Precipitation, goalSettings.Precipitation, transitionRate);
        m_windTransition.Initialize(currentSettings.Wind, goalSettings.Wind, transitionRate);
        m_lightningTransition.Initialize(currentSettings.Lightning, goalSettings.Lightning, transitionRate);
        m_temperatureTransition.Initialize(currentSettings.Temperature, goalSettings.Temperature, transitionRate);
        m_postProcessColorTransition.Initialize(currentSettings.PostProcessColor, goalSettings.PostProcessColor, transitionRate);
    }

	public void Reset()
    {
        // Reset is forwarded to every aspect transition in the same order they are declared.
        m_cloudinessTransition.Reset();
        m_airConditionTransition.Reset();
        m_precipitationTransition.Reset();
        m_windTransition.Reset();
        m_lightningTransition.Reset();
        m_temperatureTransition.Reset();
        m_postProcessColorTransition.Reset();
    }

    public bool Update()
    {
        // Each result is stored in its own variable before the results are combined, so every
        // transition advances this frame. Chaining the calls with && would short-circuit and stall
        // every aspect after the first one still running.
        bool isCloudinessDone = m_cloudinessTransition.Update();
        bool isAirConditionDone = m_airConditionTransition.Update();
        bool isPrecipitationDone = m_precipitationTransition.Update();
        bool isWindDone = m_windTransition.Update();
        bool isLightningDone = m_lightningTransition.Update();
        bool isTemperatureDone = m_temperatureTransition.Update();
        bool isPostProcessColorDone = m_postProcessColorTransition.Update();

        // True only when all seven aspects report done, which is when WeatherSettingsManager stops
        // calling Update.
        return (isCloudinessDone && isAirConditionDone && isPrecipitationDone && isWindDone && isLightningDone && isTemperatureDone && isPostProcessColorDone);
    }
}
