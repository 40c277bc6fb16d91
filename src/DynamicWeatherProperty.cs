/*
 * Base for a weather property that pairs a current setting of type T with its transition of type
 * U. InitializeSettings stores both, runs the subclass's own setup, and subscribes OnTransition,
 * OnActivate and OnDeactivate to the transition's events. IsActive and the debug text both follow
 * the setting.
 */
using Game.GameData;

public abstract class DynamicWeatherProperty<T, U> where T : WeatherPropertySetting<T>, new() where U : WeatherPropertyTransition<T>
{
    protected T m_settings;
    protected U m_transition;

    public bool IsActive
    {
        get { return m_settings.IsActive; }
    }
    
    public void InitializeSettings(T currentSettings, U transition)
    {
        m_settings = currentSettings;
        m_transition = transition;

        InitializeSettings();

        // Handlers are added with += and not removed here, so calling this again with the same
        // transition adds a second subscription.
        m_transition.OnTransition += OnTransition;
        m_transition.OnActivate += OnActivate;
        m_transition.OnDeactivate += OnDeactivate;
    }

    protected abstract void InitializeSettings();
    public abstract void InitializeEffects(WeatherEffects weatherEffects);
    public abstract void Update();

    protected virtual void OnTransition()
    {
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual void OnDeactivate()
    {
    }

    public string GetDebugInfo()
    {
        if (IsActive)
        {
            return GetActiveDebugInfo();
        }

        // Inactive properties report only this fixed text.
        return "Inactive";
    }

    protected abstract string GetActiveDebugInfo();
}
