/*
 * Exposes the temperature weather value. It drives no scene effects, so its setup and Update do
 * nothing, and it serves only reads and debug text.
 */
using Game.GameData;

public class DynamicTemperature : DynamicWeatherProperty<TemperatureSetting, TemperatureSetting.TemperatureTransition>
{
    public float Temperature
    {
        get { return m_settings.Temperature; }
    }

    protected override void InitializeSettings()
    {
    }

    public override void InitializeEffects(WeatherEffects weatherEffects)
    {
    }

    public override void Update()
    {
    }

    protected override string GetActiveDebugInfo()
    {
        // Shown with one decimal place.
        return "Temperature - " + Temperature.ToString("n1");
    }
}
