/*
 * Groups the fog and dust effect containers and initializes both. It also maps an air condition
 * type and a strength to the color level parameters that condition renders with.
 */
using UnityEngine;

[System.Serializable]
public class AirConditionEffects
{
    [SerializeField]
    private FogEffects m_fogEffects;

    [SerializeField]
    private DustEffects m_dustEffects;

    public FogEffects FogEffects { get { return m_fogEffects; } }
    public DustEffects DustEffects { get { return m_dustEffects; } }

    public void Initialize ()
    {
        m_fogEffects.Initialize ();
        m_dustEffects.Initialize ();
    }

    public Game.DayNightRenderParameters GetColorLevels(Game.GameData.AirConditionType airConditionType, Game.GameData.WeatherStrengthType strengthType)
    {
        // Depth fog and volume fog read separate color level sets on the fog effects. None, Ash
        // and any other value give null.
        switch (airConditionType)
        {
            case Game.GameData.AirConditionType.None:
                return null;
            case Game.GameData.AirConditionType.DepthFog:
                return m_fogEffects.DepthFogColorLevels.GetColorLevels(strengthType);
            case Game.GameData.AirConditionType.VolumeFog:
                return m_fogEffects.VolumeFogColorLevels.GetColorLevels(strengthType);
            case Game.GameData.AirConditionType.Dust:
                return m_dustEffects.DustColorLevels.GetColorLevels(strengthType);
            case Game.GameData.AirConditionType.Ash:
                return null;
        }

        return null;
    }
}
