/*
 * Turns the precipitation setting into effects by delegating to a single DynamicRain. Rain is
 * updated as active only while the current type is Rain, and transition, activation and
 * deactivation events are forwarded according to the precipitation type. Before rain starts a
 * cross-fade, the current and goal strengths are reduced to the closest strength tier. Activation
 * also reports the type change to the animation manager and shuts down the old type when it
 * differs from the new one; None and any other type have no effect object.
 */
using Game.GameData;
using UnityEngine;

public class DynamicPrecipitation : DynamicWeatherProperty<PrecipitationSetting, PrecipitationSetting.PrecipitationTransition>
{
    private DynamicRain m_rain = new DynamicRain();

    public PrecipitationType Type
    {
        get { return m_settings.Type; }
    }

    public float Strength
    {
        get { return m_settings.Strength; }
    }

    protected override void InitializeSettings()
    {
        m_rain.InitializeSettings();
    }

    public override void InitializeEffects(WeatherEffects weatherEffects)
    {
        m_rain.InitializeEffects(weatherEffects);
    }

    public override void Update()
    {
        // Using "type is Rain" as isActive makes rain wind down whenever another type is set, even
        // while the property itself is active.
        m_rain.Update(Type == PrecipitationType.Rain, Strength, m_transition.GoalStrength, m_transition.Progress);
    }

    protected override string GetActiveDebugInfo()
    {
        return "Type - " + Type.ToString()
            + "\nStrength - " + Strength.ToString("n2")
            + m_rain.GetDebugInfo();
    }

    protected override void OnTransition()
    {
        switch (Type)
        {
            case PrecipitationType.None:
                break;
            case PrecipitationType.Rain:
                // Strengths are converted to WeatherStrengthType values because the rain effect
                // cross-fades between discrete tiers.
                m_rain.BeginTransition(
                    WeatherHelper.GetPrecipitationClosestStrengthType(Type, Strength),
                    WeatherHelper.GetPrecipitationClosestStrengthType(Type, m_transition.GoalStrength));
                break;
            default:
                break;
        }
    }

    protected override void OnActivate()
    {
        Game.WeatherManager.Instance.AnimationManager.HandlePrecipitationTransition(m_transition.Start.Type, Type);

        // When the type is unchanged, only Activate runs, so rain receives OnActivate without a
        // preceding OnDeactivate.
        if (Type != m_transition.Start.Type)
        {
            Deactivate(m_transition.Start.Type);
        }

        Activate(Type);
    }

    protected override void OnDeactivate()
    {
        Game.WeatherManager.Instance.AnimationManager.HandlePrecipitationTransition(m_transition.Start.Type, Type);

        // This shuts down the transition's start type, not the current Type.
        Deactivate(m_transition.Start.Type);
    }

    private void Activate(PrecipitationType precipitationType)
    {
        switch (precipitationType)
        {
            case PrecipitationType.None:
                break;
            case PrecipitationType.Rain:
                m_rain.OnActivate();
                break;
            default:
                break;
        }
    }

    private void Deactivate(PrecipitationType precipitationType)
    {
        switch (precipitationType)
        {
            case PrecipitationType.None:
                break;
            case PrecipitationType.Rain:
                m_rain.OnDeactivate();
                break;
            default:
                break;
        }
    }
}
