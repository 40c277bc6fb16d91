/*
 * Holds one air condition state built from an AirConditionsComponent: a type, a strength category
 * and a numeric strength. The nested transition blends the numeric strength from the start setting
 * to the goal setting, over a time proportional to the strength difference.
 */
using Game.GameData;
using UnityEngine;

public class AirConditionSetting : WeatherPropertySetting<AirConditionSetting>
{
    private AirConditionType m_type;
    private WeatherStrengthType m_strengthType;
    private float m_strength;

    /// <summary>
    /// Active requires both a real condition type and a strength category other than Inactive.
    /// </summary>
    public override bool IsActive { get { return m_type != AirConditionType.None && m_strengthType != WeatherStrengthType.Inactive; } }

    public AirConditionType Type { get { return m_type; } }
    public float Strength { get { return m_strength; } }

    public void Initialize (AirConditionsComponent airConditionComponent)
    {
        m_type = airConditionComponent.AirConditionType;
        m_strengthType = airConditionComponent.AirConditionStrengthType;

        // Custom takes the component's raw strength. Every other category looks up a preset
        // through WeatherHelper and falls back to 0 when none exists.
        if (m_strengthType == WeatherStrengthType.Custom)
        {
            m_strength = airConditionComponent.AirConditionsStrength;
        }
        else
        {
            var settings = WeatherHelper.GetAirConditionStrength (m_type, m_strengthType);
            if (settings != null)
            {
                m_strength = settings.Strength;
            }
            else
            {
                m_strength = 0f;
            }
        }
    }

    public override void CopyFrom (AirConditionSetting toCopy)
    {
        m_type = toCopy.m_type;
        m_strengthType = toCopy.m_strengthType;
        m_strength = toCopy.m_strength;
    }

    protected override bool Equals (AirConditionSetting other)
    {
        // Two inactive settings are equal whatever they hold. Otherwise the strength category is
        // ignored, so a Custom strength equal to a preset's value matches that preset.
        if (!IsActive && !other.IsActive)
        {
            return true;
        }

        return m_type == other.m_type &&
                m_strength == other.m_strength;
    }

    public class AirConditionTransition : WeatherPropertyTransition<AirConditionSetting>
    {
        public float GoalStrength
        {
            get
            {
                if (m_goalSetting == null)
                {
                    return m_currentSetting.Strength;
                }
                return m_goalSetting.Strength;
            }
        }

        protected override void InitializeTransition ()
        {
            // Only an active goal hands over its type and category at once, so fading out keeps
            // the old type while the strength falls.
            if (m_goalSetting.IsActive)
            {
                m_currentSetting.m_type = m_goalSetting.m_type;
                m_currentSetting.m_strengthType = m_goalSetting.m_strengthType;
            }
        }

        protected override float GetRequiredTransitionTime ()
        {
            // Example: strength 0.2 to 0.8 with a per-type time of 10 gives 0.6 × 10 = 6.
            float transitionTime = WeatherHelper.GetAirConditionTransitionTime (m_currentSetting.m_type);

            float strengthChangeTime = Mathf.Abs (m_goalSetting.m_strength - m_startSetting.m_strength);
            float timeToChange = strengthChangeTime * transitionTime;

            return timeToChange;
        }

        protected override void UpdateTransition (float progress)
        {
            m_currentSetting.m_strength = Mathf.Lerp (m_startSetting.m_strength, m_goalSetting.m_strength, progress);
        }

        protected override bool DoesActivationChange ()
        {
            return m_startSetting.m_type != m_goalSetting.m_type;
        }
    }
}
