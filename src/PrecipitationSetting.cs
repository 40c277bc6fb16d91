/*
 * Holds the precipitation kind, strength tier and numeric strength. Unlike the other settings,
 * these have public setters, so other code can change a live setting directly. A nested transition
 * sets the kind and tier toward an active goal and interpolates only the numeric strength. Its
 * duration depends on the precipitation kind.
 */
using Game.GameData;
using UnityEngine;
using System;

public class PrecipitationSetting : WeatherPropertySetting<PrecipitationSetting>
{
    public class PrecipitationTransition : WeatherPropertyTransition<PrecipitationSetting>
    {
        /// <summary>
        /// Falls back to the live setting's strength when no goal is held.
        /// </summary>
        public float GoalStrength { get { return m_goalSetting == null ? m_currentSetting.Strength : m_goalSetting.Strength; } }

        protected override void InitializeTransition()
        {
            // Kind and tier switch only toward an active goal. When precipitation turns off, the
            // old kind and tier stay while the strength moves to the goal's value.
            if (m_goalSetting.IsActive)
            {
                m_currentSetting.m_type = m_goalSetting.m_type;
                m_currentSetting.m_strengthType = m_goalSetting.m_strengthType;
            }
        }

        protected override float GetRequiredTransitionTime()
        {
            // The duration is read for the live kind. InitializeTransition has already switched
            // that kind to an active goal's kind, which is why the base class calls it first.
            float transitionTime = WeatherHelper.GetPrecipitationTransitionTime(m_currentSetting.m_type);
            return transitionTime;
        }

        protected override void UpdateTransition(float progress)
        {
            m_currentSetting.m_strength = Mathf.Lerp(m_startSetting.m_strength, m_goalSetting.m_strength, progress);
        }

        protected override bool DoesActivationChange()
        {
            // Only a change of kind into an active goal counts as an activation change. Switching
            // off does not.
            return m_startSetting.m_type != m_goalSetting.m_type && m_goalSetting.IsActive;
        }
    }

    private PrecipitationType m_type;
    private WeatherStrengthType m_strengthType;
    private float m_strength;

    public override bool IsActive
    {
        get { return m_type != PrecipitationType.None && m_strengthType != WeatherStrengthType.Inactive; }
    }

    public PrecipitationType Type
    {
        get { return m_type; }
        set { m_type = value; }
    }

    public WeatherStrengthType StrengthType
    {
        get { return m_strengthType; }
        set { m_strengthType = value; }
    }

    public float Strength
    {
        get { return m_strength; }
        set { m_strength = value; }
    }

    public void Initialize(PrecipitationComponent precipitationComponent)
    {
        m_type = precipitationComponent.PrecipitationType;
        m_strengthType = precipitationComponent.PrecipitationStrengthType;

        // A custom tier takes the component's own number. Any other tier looks up a preset by kind
        // and tier, and a missing preset gives 0.
        if (m_strengthType == WeatherStrengthType.Custom)
        {
            m_strength = precipitationComponent.PrecipitationStrength;
        }
        else
        {
            IndividualPrecipitationTypeSettingsStruct precipitationType = WeatherHelper.GetPrecipitationProperties(m_type, m_strengthType);
            if (precipitationType != null)
            {
                m_strength = precipitationType.Strength;
            }
            else
            {
                m_strength = 0;
            }
        }
    }

    public override void CopyFrom(PrecipitationSetting toCopy)
    {
        m_type = toCopy.m_type;
        m_strengthType = toCopy.m_strengthType;
        m_strength = toCopy.m_strength;
    }

    protected override bool Equals(PrecipitationSetting other)
    {
        if (!IsActive && !other.IsActive)
            return true;

        // The tier is not compared, so a custom strength that equals a preset's strength counts as
        // the same setting.
        return m_type == other.m_type && m_strength == other.m_strength;
    }
}
