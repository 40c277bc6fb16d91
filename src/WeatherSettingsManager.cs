/*
 * Moves the weather between a current and a goal WeatherSettings through one shared
 * WeatherTransition. Update advances that transition each frame until it reports done.
 */
using Game.GameData;

public class WeatherSettingsManager
{
    #region Properties
    public WeatherSettings CurrentSettings
    {
        get
        {
            return m_currentSettings;
        }
    }

    public WeatherTransition Transition
    {
        get
        {
            return m_transition;
        }
    }
    #endregion

    #region Fields
    private WeatherSettings m_currentSettings = new WeatherSettings();

    private WeatherSettings m_goalSettings = new WeatherSettings();

    private WeatherTransition m_transition = new WeatherTransition();

    private bool m_isTransitioning = false;
    #endregion

    public void Update()
    {
        if (m_isTransitioning)
        {
            bool isDone = m_transition.Update();
            if (isDone)
            {
                m_isTransitioning = false;
            }
        }
    }

    public void TransitionToWeatherConditionGradually(WeatherConditionGameData weatherCondition, float transitionRate)
    {
        // Before any condition has been applied there is nothing to blend from, so the first call
        // applies the condition at once.
        if (!m_currentSettings.IsInitialized)
        {
            TransitionToWeatherConditionImmediately(weatherCondition);
        }
        else
        {
            m_goalSettings.Initialize(weatherCondition);

            m_transition.Initialize(m_currentSettings, m_goalSettings, transitionRate);
            m_isTransitioning = true;
        }
    }

    public void TransitionToWeatherConditionImmediately(WeatherConditionGameData weatherCondition)
    {
        m_goalSettings.Initialize(weatherCondition);

        // The transition is set up against the goal with a rate of 0 before the current settings
        // are overwritten. Because m_isTransitioning is then cleared, Update does not advance it.
        m_transition.Initialize(m_currentSettings, m_goalSettings, 0.0f);

        m_currentSettings.Initialize(weatherCondition);
        m_isTransitioning = false;
    }
}
