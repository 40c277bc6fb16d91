/*
 * Holds a scene's weather effect components (wind zone, clouds, precipitation, air conditions,
 * lightning, ocean and day/night color levels) and hands them to the WeatherManager, registering
 * on enable and unregistering on disable. A static flag records whether the game options switch
 * weather effects off. That flag is applied to rain particle emission and cloud drawing whenever
 * options reload, and again when the component is enabled. Scene color levels are swapped with the
 * serialized default parameters on register and unregister.
 */
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public class WeatherEffects : OnyxBehavior
{
    #region Properties
    public WindZone WindZone
    {
        get
        {
            return m_windZone;
        }
    }

    public DayNightRender ColorLevels
    {
        get
        {
            return m_colorLevels;
        }
    }

    public DayNightRenderParameters DefaultColorLevels
    {
        get
        {
            return m_defaultColorLevels;
        }
    }

    public CloudEffects Clouds
    {
        get
        {
            return m_cloudEffects;
        }
    }

    public OceanEffects Ocean
    {
        get
        {
            return m_ocean;
        }
    }

    public PrecipitationEffects Precipitation
    {
        get
        {
            return m_precipitation;
        }
    }

    public AirConditionEffects AirConditions
    {
        get
        {
            return m_airConditions;
        }
    }

    public LightningEffects LightningEffects
    {
        get
        {
            return m_lightningEffects;
        }
    }

    public bool EffectsDisabled
	{
		get
		{
			return m_effectsDisabled;
		}
	}

	#endregion
	#region Fields
	[SerializeField]
    private WindZone                m_windZone = null;
    [SerializeField]
    private DayNightRenderParameters m_defaultColorLevels = null;
    [SerializeField]
    private CloudEffects            m_cloudEffects = null;
    [SerializeField]
    private PrecipitationEffects    m_precipitation = null;
    [SerializeField]
    private AirConditionEffects     m_airConditions = null;
    [SerializeField]
    private LightningEffects        m_lightningEffects = null;

    /// <summary>
    /// Static, so the disabled state outlives any one instance, and OnyxEnable reapplies it to
    /// whichever instance registers next.
    /// </summary>
    private static bool             m_effectsDisabled = false;

    private DayNightRender          m_colorLevels = null;
    /// <summary>
    /// Created here rather than serialized; RegisterOcean fills it with an ocean object and
    /// UnregisterOcean clears it.
    /// </summary>
    private OceanEffects            m_ocean = new OceanEffects();
    #endregion

    /////////////////////////////////////////////////////////////
    //                     UNITY FUNCTIONS
    /////////////////////////////////////////////////////////////

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        // The effect components are initialized before the options are first applied below, so
        // that SetEffectsEnabled can reach their rain particle systems and clouds.
        m_cloudEffects.Initialize();
        m_precipitation.Initialize();
        m_airConditions.Initialize();
        m_lightningEffects.Initialize();

        // Subscribing keeps the flag in step with later option reloads, the direct call applies
        // the current option at once, and OnyxDestroy removes the handler again.
        GameState.Option.OptionsReloaded += OnOptionsReloaded;
        OnOptionsReloaded(GameState.Option);
    }

    protected override void OnyxEnable()
    {
        // Registration happens only if a WeatherManager exists when this component is enabled;
        // otherwise nothing is registered and the disabled state is not re-synced.
        if (WeatherManager.Instance != null)
        {
            WeatherManager.Instance.RegisterWeatherEffects(this);

            // Force sync in case effects were disabled on Awake (since the state would be lost otherwise)
            if (m_effectsDisabled)
            {
                SetEffectsEnabled(false);
            }
        }
    }

    protected override void OnyxDisable()
    {
        if (WeatherManager.Instance != null)
        {
            WeatherManager.Instance.UnregisterWeatherEffects();
        }
    }

    protected override void OnyxDestroy()
    {
        base.OnyxDestroy();

        GameState.Option.OptionsReloaded -= OnOptionsReloaded;
    }


    /////////////////////////////////////////////////////////////
    //                   INTERNAL FUNCTIONS
    /////////////////////////////////////////////////////////////

    public void RegisterOcean(GameObject oceanGameObject)
    {
        m_ocean.Initialize(oceanGameObject);
    }

    public void UnregisterOcean()
    {
        m_ocean.Clear();
    }

    public void RegisterSceneColorLevels(DayNightRender colorLevels)
    {
        m_colorLevels = colorLevels;
        // Registering copies the scene renderer's colors into the default parameters;
        // unregistering later copies those values back into the renderer passed in.
        CopyColorLevels(m_colorLevels, m_defaultColorLevels);
    }

    public void UnregisterSceneColorLevels(DayNightRender colorLevels)
    {
        // The field is cleared first, but the copy uses the argument, so the values still reach
        // the renderer being unregistered.
        m_colorLevels = null;
        CopyColorLevels(m_defaultColorLevels, colorLevels);
    }

    /// <summary>
    /// Both overloads copy the same eight day, dusk, night and dawn light colors and intensities in
    /// opposite directions, so a field added to one must be added to the other.
    /// </summary>
    private void CopyColorLevels(DayNightRender from, DayNightRenderParameters to)
    {
        to.lightColorDay = from.lightColorDay;
        to.lightColorDusk = from.lightColorDusk;
        to.lightColorNight = from.lightColorNight;
        to.lightColorDawn = from.lightColorDawn;
        to.lightIntensityDay = from.lightIntensityDay;
        to.lightIntensityDusk = from.lightIntensityDusk;
        to.lightIntensityNight = from.lightIntensityNight;
        to.lightIntensityDawn = from.lightIntensityDawn;
    }

    private void CopyColorLevels(DayNightRenderParameters from, DayNightRender to)
    {
        to.lightColorDay = from.lightColorDay;
        to.lightColorDusk = from.lightColorDusk;
        to.lightColorNight = from.lightColorNight;
        to.lightColorDawn = from.lightColorDawn;
        to.lightIntensityDay = from.lightIntensityDay;
        to.lightIntensityDusk = from.lightIntensityDusk;
        to.lightIntensityNight = from.lightIntensityNight;
        to.lightIntensityDawn = from.lightIntensityDawn;
    }

    private void OnOptionsReloaded(GameMode options)
    {
        // The WEATHER_EFFECTS option being true turns effects on.
        SetEffectsEnabled(options.GetOption(GameOption.BoolOption.WEATHER_EFFECTS));
    }

    /// <summary>Enable/disable all particle emitters/draws</summary>
    public void SetEffectsEnabled(bool enabled)
    {
        // The flag is stored before the null checks, so it is updated even when components are
        // missing, and OnyxEnable can reapply it later.
        m_effectsDisabled = !enabled;

        if (m_precipitation != null)
        {
            RainEffects rainEffects = m_precipitation.RainEffects;
            if (rainEffects != null)
            {
                SetEmissionEnabled(rainEffects.LightParticleSystem, enabled);
                SetEmissionEnabled(rainEffects.ModerateParticleSystem, enabled);
                SetEmissionEnabled(rainEffects.ModerateDropsParticleSystem, enabled);
                SetEmissionEnabled(rainEffects.HeavyParticleSystem, enabled);
                SetEmissionEnabled(rainEffects.HeavyDropsParticleSystem, enabled);
                SetEmissionEnabled(rainEffects.HeavyMistParticleSystem, enabled);
                SetEmissionEnabled(rainEffects.MeshParticleSystem, enabled);
            }
        }

        if (m_cloudEffects != null)
        {
            Clouds clouds = m_cloudEffects.Clouds;
            if (clouds != null)
            {
                // Clouds are switched through their own enable flag rather than through particle
                // emission.
                clouds.m_enableClouds = enabled;
            }
        }
    }

    private void SetEmissionEnabled(ParticleSystem particleSystem, bool enabled)
    {
        if (particleSystem != null)
        {
            // EmissionModule is a struct view onto the particle system, so setting enabled on this
            // local copy still changes the system itself.
            ParticleSystem.EmissionModule emission = particleSystem.emission;
            emission.enabled = enabled;
        }
    }
}
