/*
 * Static lookups into the global game settings for weather. They map a cloud density, or a
 * precipitation or air-condition strength, to the nearest configured WeatherStrengthType, fetch
 * per-type strength settings and transition times, and prepare particle systems and animation
 * curves. The precipitation and air-condition helpers share one pattern: a private switch picks
 * the settings struct for the type. Each public method falls back to null, 0 or Inactive when that
 * type has no settings.
 */
using UnityEngine;
using Game.GameData;

public static class WeatherHelper
{
    /// <summary>
    /// Returns the index of the strength setting whose density is nearest, cast to
    /// WeatherStrengthType, so the settings array must be ordered like the enum. With densities
    /// 0.2, 0.5 and 0.9 and an input of 0.6, the differences are 0.4, 0.1 and 0.3, so index 1 wins.
    /// Ties keep the earlier index because the comparison is strict, and an empty array returns -1.
    /// </summary>
    public static WeatherStrengthType GetCloudClosestStrengthType(float density)
    {
        IndividualCloudSettingsStruct[] settings = GlobalGameSettingsGameData.Instance.CloudinessSettings.StrengthSettings;

        int closestIndex = -1;
        float closestDensityDiffNormalized = float.MaxValue;
        for (int i = 0; i < settings.Length; i++)
        {
            float diff = Mathf.Abs(density - settings[i].Density);
            if (diff < closestDensityDiffNormalized)
            {
                closestDensityDiffNormalized = diff;
                closestIndex = i;
            }
        }
        return (WeatherStrengthType)closestIndex;
    }

    public static IndividualPrecipitationTypeSettingsStruct GetPrecipitationProperties(PrecipitationType precipitationType, 
                                                                                       WeatherStrengthType strengthType)
    {
        PrecipitationTypeSettingsStruct precipitationProperties = GetPrecipitationProperties(precipitationType);
        if (precipitationProperties != null)
        {
            // The strength type's integer value is used directly as an array index, so it must lie
            // within StrengthSettings for the chosen precipitation type.
            return precipitationProperties.StrengthSettings[(int)strengthType];
        }

        return null;
    }

    public static float GetPrecipitationTransitionTime(PrecipitationType precipitationType)
    {
        PrecipitationTypeSettingsStruct precipitationProperties = GetPrecipitationProperties(precipitationType);
        if (precipitationProperties != null)
        {
            return precipitationProperties.TransitionTime;
        }

        // Types with no settings, such as None, get a transition time of zero.
        return 0.0f;
    }

    /// <summary>
    /// Same nearest-match search as the cloud version, but against each setting's Strength. Ties go
    /// to the lower index, an empty array gives -1, and a type with no settings gives Inactive.
    /// </summary>
    public static WeatherStrengthType GetPrecipitationClosestStrengthType(PrecipitationType precipitationType, float strength)
    {
        PrecipitationTypeSettingsStruct precipitationProperties = GetPrecipitationProperties(precipitationType);
        if (precipitationProperties != null)
        {
            IndividualPrecipitationTypeSettingsStruct[] settings = precipitationProperties.StrengthSettings;

            int closestIndex = -1;
            float closestDensityDiffNormalized = float.MaxValue;
            for (int i = 0; i < settings.Length; i++)
            {
                float diff = Mathf.Abs(strength - settings[i].Strength);
                if (diff < closestDensityDiffNormalized)
                {
                    closestDensityDiffNormalized = diff;
                    closestIndex = i;
                }
            }
            return (WeatherStrengthType)closestIndex;
        }

        return WeatherStrengthType.Inactive;
    }

    /// <summary>
    /// Only Rain, Hail and Snow have settings; every other value, including None, yields null,
    /// which the public methods turn into their defaults.
    /// </summary>
    private static PrecipitationTypeSettingsStruct GetPrecipitationProperties(PrecipitationType precipitationType)
    {
        switch (precipitationType)
        {
            case PrecipitationType.Rain:
                return GlobalGameSettingsGameData.Instance.PrecipitationSettings.RainSettings;
            case PrecipitationType.Hail:
                return GlobalGameSettingsGameData.Instance.PrecipitationSettings.HailSettings;
            case PrecipitationType.Snow:
                return GlobalGameSettingsGameData.Instance.PrecipitationSettings.SnowSettings;

            default:
                return null;
        }
    }

    public static IndividualAirConditionTypeSettingsStruct GetAirConditionStrength(AirConditionType airConditionType, 
                                                                                WeatherStrengthType strengthType)
    {
        AirConditionTypeSettingsStruct airConditionProperties = GetAirConditionProperties(airConditionType);
        if (airConditionProperties != null)
        {
            // As with precipitation, the strength type's integer value must be a valid index into
            // this air condition's StrengthSettings.
            return airConditionProperties.StrengthSettings[(int)strengthType];
        }

        return null;
    }

    public static float GetAirConditionTransitionTime(AirConditionType airConditionType)
    {
        AirConditionTypeSettingsStruct airConditionProperties = GetAirConditionProperties(airConditionType);
        if (airConditionProperties != null)
        {
            return airConditionProperties.TransitionTime;
        }

        return 0.0f;
    }

    /// <summary>
    /// Mirrors GetPrecipitationClosestStrengthType for air conditions, with the same tie rule, the
    /// same -1 on an empty array and the same Inactive fallback.
    /// </summary>
    public static WeatherStrengthType GetAirConditionClosestStrengthType(AirConditionType airConditionType, float strength)
    {
        AirConditionTypeSettingsStruct airConditionProperties = GetAirConditionProperties(airConditionType);
        if (airConditionProperties != null)
        {
            IndividualAirConditionTypeSettingsStruct[] settings = airConditionProperties.StrengthSettings;

            int closestIndex = -1;
            float closestDensityDiffNormalized = float.MaxValue;
            for (int i = 0; i < settings.Length; i++)
            {
                float diff = Mathf.Abs(strength - settings[i].Strength);
                if (diff < closestDensityDiffNormalized)
                {
                    closestDensityDiffNormalized = diff;
                    closestIndex = i;
                }
            }
            return (WeatherStrengthType)closestIndex;
        }

        return WeatherStrengthType.Inactive;
    }

    /// <summary>
    /// Only DepthFog, VolumeFog, Dust and Ash have settings; any other value returns null.
    /// </summary>
    private static AirConditionTypeSettingsStruct GetAirConditionProperties(AirConditionType airConditionType)
    {
        switch (airConditionType)
        {
            case AirConditionType.DepthFog:
                return GlobalGameSettingsGameData.Instance.AirConditionsSettings.DepthFogSettings;
            case AirConditionType.VolumeFog:
                return GlobalGameSettingsGameData.Instance.AirConditionsSettings.VolumeFogSettings;
            case AirConditionType.Dust:
                return GlobalGameSettingsGameData.Instance.AirConditionsSettings.DustSettings;
            case AirConditionType.Ash:
                return GlobalGameSettingsGameData.Instance.AirConditionsSettings.AshSettings;

            default:
                return null;
        }
    }

    /// <summary>
    /// Takes the ParticleSystem on the parent's first child, deactivates that child and activates
    /// the parent. The parent must have at least one child carrying a ParticleSystem, and a null
    /// parent gives a null system.
    /// </summary>
    public static void InitializeParticleSystem(Transform parent, out ParticleSystem particleSystem)
    {
        if (parent != null)
        {
            Transform child = parent.GetChild(0);
            particleSystem = child.GetComponent<ParticleSystem>();
            particleSystem.gameObject.SetActive(false);
            parent.gameObject.SetActive(true);      // if not done the particle systems will not be initialized
        }
        else
        {
            particleSystem = null;
        }
    }

    /// <summary>
    /// Uses the first ParticleSystem found under the parent. If its shape has no mesh, the level's
    /// VFX emission mesh is assigned instead. When that is missing too, the parent is deactivated
    /// and the system is still returned through the out parameter, but it stays switched off.
    /// </summary>
    public static void InitializeMeshParticleSystem(Transform parent, out ParticleSystem particleSystem)
    {
        if (parent != null)
        {
            particleSystem = parent.GetComponentInChildren<ParticleSystem>();
            particleSystem.gameObject.SetActive(false);

            // Assign a general emission mesh for the VFX if none was assigned
            if (particleSystem.shape.mesh == null )
            {
                MeshFilter location = LevelInfo.Instance.m_vfxEmissionMesh;
                if (location != null && location.mesh != null)
                {
                    ParticleSystem.ShapeModule shape = particleSystem.shape;
                    shape.shapeType = ParticleSystemShapeType.Mesh;
                    shape.mesh = location.mesh;
                }
                else
                {
                    parent.gameObject.SetActive(false); // Skip this particle system
                    return;
                }
            }

            parent.gameObject.SetActive(true);      // if not done the particle systems will not be initialized
        }
        else
        {
            particleSystem = null;
        }
    }

    /// <summary>
    /// Builds one keyframe for each index from 0 to dataCount-1, taking its time from getCurveX and
    /// its value from getCurveY. For example, dataCount 2 with x = i and y = i*10 gives keys (0,0)
    /// and (1,10); a dataCount of 0 gives a curve with no keys.
    /// </summary>
    public static AnimationCurve ConstructCurve(int dataCount, GetCurveValue getCurveX, GetCurveValue getCurveY)
    {
        Keyframe[] keys = new Keyframe[dataCount];
        for (int i = 0; i < dataCount; i++)
        {
            keys[i] = new Keyframe(getCurveX(i), getCurveY(i));
        }
        return new AnimationCurve(keys);
    }

    public delegate float GetCurveValue(int index);
}
