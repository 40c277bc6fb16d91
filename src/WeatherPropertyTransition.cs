/*
 * Drives one setting from its current values toward a goal over time. Initialize copies the live
 * setting into a start snapshot the transition owns, and keeps references to the caller's live and
 * goal objects. It then lets the subclass prepare and computes the duration as the rate times the
 * subclass's required time. Each Update advances a timer in game time and lets the subclass
 * interpolate the live object. When progress reaches 1, Update copies the goal in. Events fire at
 * the start (OnTransition, and possibly OnActivate) and at completion (possibly OnDeactivate).
 */
using System;
using UnityEngine;
using Game;
using Game.GameData;
using Onyx;

public abstract class WeatherPropertyTransition<T> where T : WeatherPropertySetting<T>, new()
{
    public delegate void OnTransitionEvent();

    /// <summary>
    /// The start snapshot is allocated once and refilled by CopyFrom on each Initialize. The
    /// current and goal objects belong to the caller, and the current one is changed in place.
    /// </summary>
    protected T m_startSetting = new T();
    protected T m_currentSetting;
    protected T m_goalSetting;

    private float m_transitionRate;
    private float m_transitionTime;
    private float m_transitionTimer;
    private float m_progress;

    public event OnTransitionEvent OnTransition;
    public event OnTransitionEvent OnActivate;
    public event OnTransitionEvent OnDeactivate;

    public T Start { get { return m_startSetting; } }
    public float Progress { get { return m_progress; } }

    protected abstract void InitializeTransition();
    protected abstract float GetRequiredTransitionTime();
    protected abstract void UpdateTransition(float progress);

    public void Initialize(T currentSetting, T goalSetting, float transitionRate)
    {
        // The snapshot is taken before InitializeTransition. Subclasses set fields on the live
        // setting there, and the start must keep the values from before that.
        m_startSetting.CopyFrom(currentSetting);
        m_currentSetting = currentSetting;
        m_goalSetting = goalSetting;
        m_transitionRate = transitionRate;
        m_transitionTimer = 0.0f;

        // This must run before GetRequiredTransitionTime, because a subclass may compute the time
        // from fields it sets here.
        InitializeTransition();

        m_transitionTime = m_transitionRate * GetRequiredTransitionTime();

        // A zero duration finishes at once and fires both begin and completion. Update is never
        // left to divide by zero.
        if (m_transitionTime == 0)
        {
            m_progress = 1;
            OnTransitionBegin();
            OnTransitionComplete();
        }
        else
        {
            m_progress = 0;
            OnTransitionBegin();
        }
    }

    public virtual void Reset()
    {
        m_currentSetting = null;
        m_goalSetting = null;
        m_transitionRate = 1.0f;
        m_transitionTime = 0.0f;
        m_transitionTimer = 0.0f;
        m_progress = 0.0f;
    }

    public bool Update()
    {
        // Two inactive settings compare equal, so a transition between two inactive states ends on
        // its first Update.
        if (m_currentSetting.Equals(m_goalSetting))
        {
            m_progress = 1;
            //The settings are getting updated by some other means such as the console
            //so this transition is no longer valid.
            return true;
        }
        else
        {
            if (m_startSetting != null &&
                m_currentSetting != null &&
                m_goalSetting != null)
            {
                if (m_progress < 1.0f)
                {
                    // Transition Time gets scaled by time Len of 60.
                    // If 60 seconds in real time is 1 in game time, that means 60 seconds in real time is 60 in game time. 
                    // So take 60/60 get your ratio multiply your deltaTIme by the ratio get final time.
                    m_transitionTimer += Time.deltaTime * WorldTimeSettings.TimeComponent.GameToRealTimeRatio / 60;
                    m_progress = (m_transitionTimer / m_transitionTime);
                }
                if (m_progress >= 1.0f)
                {
                    // Progress is clamped, and the goal is copied whole. This removes any rounding
                    // left by interpolation and brings over fields that were never blended.
                    m_progress = 1.0f;
                    m_currentSetting.CopyFrom(m_goalSetting);
                    OnTransitionComplete();
                    return true;
                }
                else
                {
                    UpdateTransition(m_progress);
                    return false;
                }
            }
        }
        // Reached only when one of the references is null. The transition then reports that it is
        // finished.
        return true;
    }

    private void OnTransitionBegin()
    {
        if (OnTransition != null)
        {
            OnTransition();
        }

        // OnActivate fires in three cases: going from inactive to active, when the subclass
        // reports an activation change, or on a loaded game. On a loaded game it fires even if
        // nothing changed.
        if ((!m_startSetting.IsActive && m_goalSetting.IsActive) || DoesActivationChange() || GameState.LoadedGame)
        {
            if (OnActivate != null)
            {
                OnActivate();
            }
        }
    }

    private void OnTransitionComplete()
    {
        // OnDeactivate fires only when the start was active and the goal is not.
        if (m_startSetting.IsActive && !m_goalSetting.IsActive)
        {
            if (OnDeactivate != null)
            {
                OnDeactivate();
            }
        }
    }

    protected virtual bool DoesActivationChange()
    {
        return false;
    }
}
