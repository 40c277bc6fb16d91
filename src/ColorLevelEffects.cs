/*
 * Holds color level parameter objects for the light, moderate and heavy strengths. Initialize
 * switches all three objects off, skipping unassigned ones, and GetColorLevels returns the one
 * matching a strength.
 */
using UnityEngine;

[System.Serializable]
public class ColorLevelEffects
{
    [SerializeField]
    private Game.DayNightRenderParameters m_lightColorLevels;

    [SerializeField]
    private Game.DayNightRenderParameters m_moderateColorLevels;

    [SerializeField]
    private Game.DayNightRenderParameters m_heavyColorLevels;

    public void Initialize ()
    {
        SetInactive (m_lightColorLevels);
        SetInactive (m_moderateColorLevels);
        SetInactive (m_heavyColorLevels);
    }

    private void SetInactive(Game.DayNightRenderParameters colorLevels)
    {
        if (colorLevels != null)
        {
            colorLevels.gameObject.SetActive (false);
        }
    }

    public Game.DayNightRenderParameters GetColorLevels (Game.GameData.WeatherStrengthType strengthType)
    {
        // Only Light, Moderate and Heavy have color levels. Any other strength, such as Inactive
        // or Custom, returns null.
        switch (strengthType)
        {
            case Game.GameData.WeatherStrengthType.Light:
                return m_lightColorLevels;
            case Game.GameData.WeatherStrengthType.Moderate:
                return m_moderateColorLevels;
            case Game.GameData.WeatherStrengthType.Heavy:
                return m_heavyColorLevels;
        }

        return null;
    }
}
