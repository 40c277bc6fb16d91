/*
 * Holds the lightning state of a weather setup: its kind, distance, strength tier, and the
 * shortest and longest gap between strikes. A nested transition moves a live setting toward a
 * goal. Initialize fills the fields from a component and takes the two gap bounds from the global
 * per-tier table. The transition sets the discrete fields once when it starts. It then
 * interpolates only the two gap bounds, over a fixed time read from the global lightning settings.
 */
using Game.GameData;
using UnityEngine;
using System;

public class LightningSetting : WeatherPropertySetting<LightningSetting>
{
    public class LightningTransition : WeatherPropertyTransition<LightningSetting>
    {
        public WeatherSettingsStrengthType GoalStrengthType { get { return m_goalSetting.m_strengthType; } }
        public DistanceType GoalDistanceType { get { return m_goalSetting.m_distanceType; } }

        protected override void InitializeTransition()
        {
            // Distance is copied even when the goal is inactive, so the live setting reports the
            // goal's distance from the first frame.
            m_currentSetting.m_distanceType = m_goalSetting.m_distanceType;
            // Kind and tier switch only toward an active goal. When lightning is turning off, the
            // live setting keeps its old kind and tier until the base class copies the goal in at
            // completion.
            if (m_goalSetting.IsActive)
            {
                m_currentSetting.m_type = m_goalSetting.m_type;
                m_currentSetting.m_strengthType = m_goalSetting.m_strengthType;
            }
        }

        protected override float GetRequiredTransitionTime()
        {
            return GlobalGameSettingsGameData.Instance.LightningSettings.TransitionTime;
        }

        protected override void UpdateTransition(float progress)
        {
            // Both bounds blend from the start snapshot to the goal. For example, a start of 10
            // and a goal of 20 give 15 at progress 0.5.
            m_currentSetting.m_minTimeBetween = Mathf.Lerp(m_startSetting.m_minTimeBetween, m_goalSetting.m_minTimeBetween, progress);
            m_currentSetting.m_maxTimeBetween = Mathf.Lerp(m_startSetting.m_maxTimeBetween, m_goalSetting.m_maxTimeBetween, progress);
        }

        protected override bool DoesActivationChange()
        {
            // A different kind or distance counts as an activation change, so OnActivate fires
            // even when both start and goal are active.
            return m_startSetting.m_type != m_goalSetting.m_type || m_startSetting.m_distanceType != m_goalSetting.m_distanceType;
        }
    }

    private LightningType m_type;
    private DistanceType m_distanceType;
    private WeatherSettingsStrengthType m_strengthType;
    private float m_minTimeBetween;
    private float m_maxTimeBetween;

    public override bool IsActive
    {
        // Both conditions must hold: a kind other than None and a tier other than Inactive.
        get { return m_type != LightningType.None && m_strengthType != WeatherSettingsStrengthType.Inactive; }
    }

    public LightningType Type
    {
        get { return m_type; }
    }

    public DistanceType Distance
    {
        get { return m_distanceType; }
    }

    public float MinTimeBetween
    {
        get { return m_minTimeBetween; }
    }

    public float MaxTimeBetween
    {
        get { return m_maxTimeBetween; }
    }

    public void Initialize(LightningComponent lightningComponent)
    {
        m_type = lightningComponent.LightningType;
        m_distanceType = lightningComponent.LightningDistance;
        m_strengthType = lightningComponent.LightningStrengthType;

        LightningSettingsStruct settings = GlobalGameSettingsGameData.Instance.LightningSettings;
        // The tier's enum value indexes StrengthSettings directly, so the table order must follow
        // the enum order.
        IndividualLightningSettingsStruct setting = settings.StrengthSettings[(int)m_strengthType];
        m_minTimeBetween = setting.MinTimeBetween;
        m_maxTimeBetween = setting.MaxTimeBetween;
    }

    public override void CopyFrom(LightningSetting toCopy)
    {
        m_type = toCopy.m_type;
        m_distanceType = toCopy.m_distanceType;
        m_strengthType = toCopy.m_strengthType;
        m_minTimeBetween = toCopy.m_minTimeBetween;
        m_maxTimeBetween = toCopy.m_maxTimeBetween;
    }

    protected override bool Equals(LightningSetting other)
    {
        // Two inactive settings compare equal whatever their other fields hold. The strength tier
        // is never compared.
        if (!IsActive && !other.IsActive)
            return true;

        return m_type == other.m_type
            && m_distanceType == other.m_distanceType
            && m_minTimeBetween == other.m_minTimeBetween
            && m_maxTimeBetween == other.m_maxTimeBetween;
    }
}
