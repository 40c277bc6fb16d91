/*
 * Holds a temperature that comes either directly from a component or from a preset table. A nested
 * transition interpolates the temperature over a time proportional to the size of the change.
 */
using Game.GameData;
using UnityEngine;

public class TemperatureSetting : WeatherPropertySetting<TemperatureSetting>
{
    public class TemperatureTransition : WeatherPropertyTransition<TemperatureSetting>
    {
        protected override void InitializeTransition()
        {

        }

        protected override float GetRequiredTransitionTime()
        {
            TemperatureSettingsStruct temperatureSettings = GlobalGameSettingsGameData.Instance.TemperatureSettings;
            float temperatureRange = temperatureSettings.TransitionTime;
            // For example, going from 10 to 35 with a TransitionTime of 8 gives 25 / 100 × 8 = 2.
            // An unchanged temperature gives 0, which makes the base class complete at once.
            float totalTemp = Mathf.Abs(m_goalSetting.m_temperature - m_startSetting.m_temperature);
            return (totalTemp / 100) * temperatureRange;
        }

        protected override void UpdateTransition(float progress)
        {
            m_currentSetting.m_temperature = Mathf.Lerp(m_startSetting.m_temperature, m_goalSetting.m_temperature, progress);
        }
    }

    private TemperatureType m_type;
    private float m_temperature;

    public override bool IsActive
    {
        get { return true; }
    }

    public float Temperature
    {
        get { return m_temperature; }
    }

    public void Initialize(TemperatureComponent temperatureComponent)
    {
        m_type = temperatureComponent.TemperatureType;

        // A custom type takes the component's value. Any other type indexes the preset table by
        // its enum value.
        if (m_type == TemperatureType.Custom)
        {
            m_temperature = temperatureComponent.Temperature;
        }
        else
        {
            TemperatureSettingsStruct settings = GlobalGameSettingsGameData.Instance.TemperatureSettings;
            IndividualTemperatureSettingsStruct setting = settings.TemperatureSettings[(int)m_type];
            m_temperature = setting.Temperature;
        }
    }

    public override void CopyFrom(TemperatureSetting toCopy)
    {
        m_type = toCopy.m_type;
        m_temperature = toCopy.m_temperature;
    }

    protected override bool Equals(TemperatureSetting other)
    {
        if (!IsActive && !other.IsActive)
            return true;

        // Only the temperature is compared, so a preset and a custom type with the same value
        // count as equal.
        return m_temperature == other.m_temperature;
    }
}
