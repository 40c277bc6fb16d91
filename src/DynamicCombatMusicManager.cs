/*
 * Combat music state is just an ID: an empty ID means the default state, and any other ID means a
 * custom state from the track data. The manager picks its goal state in priority order: the most
 * recent scripted state, then the per-level conditionalized state, then the default. Update does
 * nothing, so only scripts and UpdateConditionalizedState change the outcome. GetTransition and
 * GetRTPCValueSet read the current track's data, returning null with an on-screen warning when an
 * entry is missing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Onyx;
using Game;
using Game.GameData;

#endregion

/// <summary>
/// Type of combat music state
/// </summary>
public class CombatMusicState : IDynamicMusicState
{
    #region Fields (1) 

    /// <summary>
    /// An empty or null ID means the default combat state.
    /// </summary>
    public string ID;

    #endregion Fields 

    #region Constructors (1) 

    public CombatMusicState(string id)
    {
        ID = id;
    }

    #endregion Constructors 

    #region Methods (2) 

    // Public Methods (2) 

    public IDynamicMusicState CreateCopy()
    {
        return new CombatMusicState(ID);
    }

    public bool IsCustom
    {
        get { return !string.IsNullOrEmpty(ID); }
    }
    public override bool Equals(object obj)
    {
        var state = obj as CombatMusicState;

        if (state == null)
        {
            return false;
        }

        // Compares only IDs, with EqualOrdinal's third argument set to true. Two default states
        // with an empty and a null ID are handled by EqualOrdinal.
        return StringUtility.EqualOrdinal(ID, state.ID, true);
    }

    public override int GetHashCode()
    {
        // Case-insensitive ordinal hash of the ID.
        return StringComparer.OrdinalIgnoreCase.GetHashCode(ID);
    }

    public override string ToString()
    {
        return IsCustom ? ("Custom, " + ID) : ("Default");
    }

    #endregion Methods 
}

/// <summary>
/// Manages the dynamic playing of combat music
/// </summary>
public class DynamicCombatMusicManager : DynamicMusicSubManager<CombatMusicState, DynamicCombatMusicGameData>
{
    #region Fields (3) 

    /// <summary>
    /// A null value means no per-level state is set, so the default applies unless a script has
    /// pushed a state.
    /// </summary>
    private CombatMusicState m_conditionalizedState;
    private CombatMusicState m_defaultState = new CombatMusicState(string.Empty);
    /// <summary>
    /// A stack of scripted states; the last entry wins in GetGoalState.
    /// </summary>
    private List<CombatMusicState> m_scriptedStates = new List<CombatMusicState>();

    #endregion Fields 

    #region Constructors (1) 

    public DynamicCombatMusicManager()
    {
    }

    #endregion Constructors 

    #region Methods (8) 

    // Public Methods (2) 

    public override void Reset()
    {
        base.Reset();

        m_conditionalizedState = null;
        m_scriptedStates.Clear();
    }

    // Protected Methods (6) 

    protected override void Update()
    {

    }

    /// <summary>
    /// Priority example: with scripted ["a", "b"] and conditionalized "c", the goal is "b". After
    /// "b" is stopped it becomes "a", and with no scripted states it is "c".
    /// </summary>
    protected override CombatMusicState GetGoalState()
    {
        CombatMusicState goalState = null;

        if (m_scriptedStates.Count > 0)
        {
            goalState = m_scriptedStates[m_scriptedStates.Count - 1];
        }
        else if (m_conditionalizedState != null)
        {
            goalState = m_conditionalizedState;
        }
        else
        {
            goalState = m_defaultState;
        }

        return goalState;
    }

    protected override DynamicMusicTransition GetTransition(CombatMusicState currentState, CombatMusicState nextState)
    {
        // The default combat state has no transition defined to itself, so this case warns and
        // returns null.
        if (!currentState.IsCustom && !nextState.IsCustom)
        {
            UIDebug.LogOnScreenWarning("Dynamic music attempting to transition from default combat state to default combat state.", UIDebug.Department.Programming, 10f);
            return null;
        }
        else if (currentState.IsCustom && !nextState.IsCustom)
        {
            var customState = m_track.CombatMusicCustomDynamicStates.GetCustomState(currentState.ID);

            if (customState == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition from custom state that does not exist (" + currentState.ID + ")", UIDebug.Department.Design, 10f);
                return null;
            }

            // Custom to default uses the custom state's single outgoing transition.
            return customState.ToTransition;
        }
        else if (!currentState.IsCustom && nextState.IsCustom)
        {
            var customState = m_track.CombatMusicCustomDynamicStates.GetCustomState(nextState.ID);

            if (customState == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition to custom state that does not exist (" + nextState.ID + ")", UIDebug.Department.Design, 10f);
                return null;
            }

            // Default to custom uses the custom state's single incoming transition.
            return customState.FromTransition;
        }
        else
        {
            var customState = m_track.CombatMusicCustomDynamicStates.GetCustomState(nextState.ID);

            if (customState == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition to custom state that does not exist (" + nextState.ID + ")", UIDebug.Department.Design, 10f);
                return null;
            }

            // Custom to custom looks up the target state's transition keyed by the source state's
            // ID.
            var customTransition = customState.FromTransitionsCustom.GetCustomTransition(currentState.ID);

            if (customTransition == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition from custom state (" + currentState.ID + ") to custom state (" + nextState.ID + "). No custom transition exists for this pairing.", UIDebug.Department.Design, 10f);
                return null;
            }

            return customTransition.Transition;
        }
    }

    /// <summary>
    /// The default state takes its values from the track's DefaultState. The method returns null
    /// when no track is set or the custom state is missing.
    /// </summary>
    protected override RTPCValueSet GetRTPCValueSet(CombatMusicState currentState)
    {
        if (m_track != null)
        {
            if (currentState.IsCustom)
            {
                var customState = m_track.CombatMusicCustomDynamicStates.GetCustomState(currentState.ID);

                if (customState == null)
                {
                    UIDebug.LogOnScreenWarning("Dynamic music attempting to transition to custom state that does not exist (" + currentState.ID + ")", UIDebug.Department.Design, 10f);
                    return null;
                }

                return customState.RTPCValueSet;
            }
            else
            {
                return m_track.DefaultState.RTPCValueSet;
            }
        }

        return null;
    }

    protected override string GetDebugName()
    {
        return "Combat Music";
    }

    // Public Methods (6) 

    public override string GetDebugInfo()
    {
        return base.GetDebugInfo();
    }

    /// <summary>
    /// Play a scripted music state
    /// </summary>
    /// <param name="id"></param>
    public void PlayScriptedState(string id)
    {
        // Empty IDs are rejected here, so the scripted stack only ever holds custom states.
        if (string.IsNullOrEmpty(id))
        {
            UIDebug.LogOnScreenWarning("Attempting to script play dynamic combat music state with no ID.", UIDebug.Department.Design, 10f);
            return;
        }

        m_scriptedStates.Add(new CombatMusicState(id));
    }

    /// <summary>
    /// Stop a scripted music state
    /// </summary>
    /// <param name="id"></param>
    public void StopScriptedState(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            UIDebug.LogOnScreenWarning("Attempting to script stop dynamic combat music state with no ID.", UIDebug.Department.Design, 10f);
            return;
        }

        bool found = false;

        // Searches from the end, so only the most recently pushed matching entry is removed.
        // Duplicate pushes each need their own stop.
        for (int i = m_scriptedStates.Count - 1; i >= 0; --i)
        {
            if (StringUtility.EqualOrdinal(m_scriptedStates[i].ID, id, true))
            {
                m_scriptedStates.RemoveAt(i);
                found = true;
                break;
            }
        }

        if (!found)
        {
            UIDebug.LogOnScreenWarning("Attempted to stop dynamic music state via script that had never been told to play", UIDebug.Department.Design, 10f);
        }
    }

    /// <summary>
    /// Update the combat music for the level
    /// </summary>
    /// <param name="conditionalizedState"></param>
    public void UpdateConditionalizedState(DynamicCombatMusicStateItem conditionalizedState)
    {
        // A null item or an empty ID clears the state. Otherwise a new object is created only when
        // the ID actually changes, ignoring letter case.
        if (conditionalizedState == null || string.IsNullOrEmpty(conditionalizedState.StateID))
        {
            m_conditionalizedState = null;
        }
        else if (m_conditionalizedState == null || !StringUtility.EqualOrdinal(m_conditionalizedState.ID, conditionalizedState.StateID, true))
        {
            m_conditionalizedState = new CombatMusicState(conditionalizedState.StateID);
        }
    }

    #endregion Methods 
}
