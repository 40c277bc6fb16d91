/*
 * Wraps the rain effects and maps a precipitation type and strength to color levels. Only rain has
 * color levels, so None, Hail, Snow and any other value give null.
 */
using UnityEngine;

[System.Serializable]
public class PrecipitationEffects
{
    [SerializeField]
    private RainEffects m_rainEffects;

    public RainEffects RainEffects { get { return m_rainEffects; } }

    public void Initialize ()
    {
        m_rainEffects.Initialize ();
    }

    public Game.DayNightRenderParameters GetColorLevels (Game.GameData.PrecipitationType precipitationType, Game.GameData.WeatherStrengthType strengthType)
    {
        switch (precipitationType)
        {
            case Game.GameData.PrecipitationType.None:
                return null;
            case Game.GameData.PrecipitationType.Rain:
                return m_rainEffects.RainColorLevels.GetColorLevels (strengthType);
            case Game.GameData.PrecipitationType.Hail:
            case Game.GameData.PrecipitationType.Snow:
                return null;
        }

        return null;
    }
}
