/*
 * Models ambient music as three categories (default, stealth, conversation), each resolved to a
 * state from three sources in fixed priority: the newest scripted state, then a per-level
 * conditionalized state, then a built-in default. Update picks the active category every frame
 * from stealth timers and open conversation windows. GetGoalState then picks that category's
 * winning state. GetTransition and GetRTPCValueSet look up the track data for moving between
 * states and for the state being played. Reset must run before GetGoalState or PlayScriptedState,
 * because it is what creates the per-category scripted lists.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Onyx;
using Game;
using Game.GameData;

#endregion

/// <summary>
/// Type of of ambient music state
/// </summary>
public class AmbientMusicState : IDynamicMusicState
{
    #region Fields (2) 

    /// <summary>
    /// Selects the row in the track's state and transition tables; its integer value is also used
    /// as an array index.
    /// </summary>
    public Game.GameData.AmbientMusicStateType Category;
    /// <summary>
    /// An empty or null ID means the built-in state for the category; any other value names a
    /// custom state in the track data.
    /// </summary>
    public string ID;

    #endregion Fields 

    #region Constructors (1) 

    public AmbientMusicState(Game.GameData.AmbientMusicStateType category, string id)
    {
        Category = category;
        ID = id;
    }

    #endregion Constructors 

    #region Methods (2) 

    // Public Methods (2) 

    public IDynamicMusicState CreateCopy()
    {
        return new AmbientMusicState(Category, ID);
    }

    public bool IsCustom
    {
        get { return !string.IsNullOrEmpty(ID); }
    }
    /// <summary>
    /// Two states match when the categories are equal and EqualOrdinal accepts the IDs, called with
    /// its third argument set to true.
    /// </summary>
    public override bool Equals(object obj)
    {
        var state = obj as AmbientMusicState;

        if (state == null)
        {
            return false;
        }

        return Category == state.Category && StringUtility.EqualOrdinal(ID, state.ID, true);
    }

    public override int GetHashCode()
    {
        // Combines the category hash with an ordinal, case-insensitive hash of the ID, so IDs
        // differing only in letter case hash alike.
        return Category.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ID);
    }

    public override string ToString()
    {
        // Gives "Stealth" for a built-in state and "Stealth, cave_theme" for a custom state with
        // that ID.
        return Category.ToString() + (IsCustom ? (", " + ID) : (string.Empty));
    }

    #endregion Methods 
}

/// <summary>
/// Manages the dynamic playing of ambient music
/// </summary>
public class DynamicAmbientMusicManager : DynamicMusicSubManager<AmbientMusicState, DynamicAmbientMusicGameData>
{
    #region Fields (7) 

    /// <summary>
    /// Indexed by (int)AmbientMusicStateType, so the entries must stay in the enum's order:
    /// Default, Stealth, Conversation.
    /// </summary>
    private AmbientMusicState[] m_defaultStates = new AmbientMusicState[]
    {
        new AmbientMusicState(AmbientMusicStateType.Default, string.Empty),
        new AmbientMusicState(AmbientMusicStateType.Stealth, string.Empty),
        new AmbientMusicState(AmbientMusicStateType.Conversation, string.Empty)
    };

    /// <summary>
    /// One per-level state per category, same indexing as m_defaultStates; a null slot means the
    /// category falls back to its default.
    /// </summary>
    private AmbientMusicState[] m_conditionalizedStates = new AmbientMusicState[3];
    private AmbientMusicStateType m_stateCategory;
    /// <summary>
    /// Seconds spent in stealth so far. It stops growing once it reaches the required time, so it
    /// overshoots by at most one frame.
    /// </summary>
    private float m_inStealthTimer;
    /// <summary>
    /// Seconds since stealth ended. A value at or above the required time means the stealth music
    /// has stopped lingering.
    /// </summary>
    private float m_outStealthTimer;
    private bool m_prevInStealthState;
    /// <summary>
    /// A stack of script-requested states per category. Its lists are created in Reset, not here.
    /// </summary>
    private List<AmbientMusicState>[] m_scriptedStates = new List<AmbientMusicState>[3];

    #endregion Fields 

    #region Constructors (1) 

    public DynamicAmbientMusicManager()
    {
    }

    #endregion Constructors 

    #region Properties (2) 

    private static float s_inStealthRequiredTime
    {
        get { return GameAudioManager.Instance.settingsData.DynamicMusicSettingsAudioComponent.InStealthRequiredTime; }
    }
    private static float s_outStealthRequiredTime
    {
        get { return GameAudioManager.Instance.settingsData.DynamicMusicSettingsAudioComponent.OutStealthRequiredTime; }
    }

    #endregion Properties 

    #region Methods (15) 

    // Public Methods (2) 

    public override void Reset()
    {
        base.Reset();

        m_stateCategory = AmbientMusicStateType.Default;

        for (int i = 0; i < m_conditionalizedStates.Length; ++i)
        {
            m_conditionalizedStates[i] = null;
        }

        for (int i = 0; i < m_scriptedStates.Length; ++i)
        {
            if (m_scriptedStates[i] == null)
            {
                m_scriptedStates[i] = new List<AmbientMusicState>();
            }

            m_scriptedStates[i].Clear();
        }

        m_inStealthTimer = 0f;
        // Starting at the full out-of-stealth time stops the stealth hold in Update from applying
        // right after a reset.
        m_outStealthTimer = s_outStealthRequiredTime;
        m_prevInStealthState = false;
    }

    // Protected Methods (6) 

    protected override void Update()
    {
        // When reactive music is off, the category is pinned to Default and the stealth timers are
        // left untouched.
        if (!GameState.Option.GetOption(GameOption.BoolOption.REACTIVE_MUSIC))
        {
            m_stateCategory = AmbientMusicStateType.Default;
            return;
        }

        var stateCategory = AmbientMusicStateType.Default;

        // Hysteresis example with an in-time of 2 and an out-time of 3: stealth music starts about
        // 2 s after a party member enters stealth. After stealth ends, it keeps playing for about
        // 3 s.
        if (Stealth.AnyPartyMemberInStealthMode())
        {
            m_outStealthTimer = 0f;

            if (m_inStealthTimer < s_inStealthRequiredTime)
            {
                m_inStealthTimer += UnityEngine.Time.deltaTime;
            }

            if (m_inStealthTimer >= s_inStealthRequiredTime)
            {
                stateCategory = AmbientMusicStateType.Stealth;
            }
        }
        else
        {
            m_inStealthTimer = 0f;

            if (m_outStealthTimer < s_outStealthRequiredTime)
            {
                m_outStealthTimer += UnityEngine.Time.deltaTime;
            }

            // The hold applies only if the previous frame was already Stealth, so a short stealth
            // that never reached the in-time does not trigger it.
            if (m_outStealthTimer < s_outStealthRequiredTime && m_prevInStealthState)
            {
                stateCategory = AmbientMusicStateType.Stealth;
            }
        }

        // This is recorded before the conversation override below, so a conversation does not
        // erase the stealth memory.
        m_prevInStealthState = stateCategory == AmbientMusicStateType.Stealth;

        // A conversation takes priority over stealth, but only when the active HUD flow chart is a
        // Conversation and not some other flow chart.
        if (Game.UI.UIConversationManager.IsAnyConversationWindowActive)
        {
            var player = ConversationManager.Instance.GetActiveConversationForHUD();

            if (player != null)
            {
                var conversation = player.CurrentFlowChart as Conversation;

                if (conversation != null)
                {
                    stateCategory = AmbientMusicStateType.Conversation;
                }
            }
        }

        m_stateCategory = stateCategory;
    }

    /// <summary>
    /// Priority order: the most recently added scripted state, then the conditionalized state, then
    /// the category default.
    /// </summary>
    protected override AmbientMusicState GetGoalState()
    {
        AmbientMusicState goalState = null;

        var defaultState = m_defaultStates[(int)m_stateCategory];
        var conditionalizedState = m_conditionalizedStates[(int)m_stateCategory];
        var scriptedStates = m_scriptedStates[(int)m_stateCategory];

        if (scriptedStates.Count > 0)
        {
            goalState = scriptedStates[scriptedStates.Count - 1];
        }
        else if (conditionalizedState != null)
        {
            goalState = conditionalizedState;
        }
        else
        {
            goalState = defaultState;
        }

        return goalState;
    }

    /// <summary>
    /// There are four lookups, depending on which side is custom. Each custom lookup returns null
    /// and shows an on-screen warning when the track data has no entry.
    /// </summary>
    protected override DynamicMusicTransition GetTransition(AmbientMusicState currentState, AmbientMusicState nextState)
    {
        if (!currentState.IsCustom && !nextState.IsCustom)
        {
            // Both states are built-in: the row is the target category, and the column is the
            // source category.
            return m_track.AmbientMusicDynamicStates.States[(int)nextState.Category].DynamicState.FromTransitions.Transitions[(int)currentState.Category].Transition;
        }
        else if (currentState.IsCustom && !nextState.IsCustom)
        {
            var customState = m_track.AmbientMusicCustomDynamicStates.GetCustomState(currentState.Category, currentState.ID);

            if (customState == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition from custom state that does not exist (" + currentState.ID + ")", UIDebug.Department.Design, 10f);
                return null;
            }

            // Custom to built-in: the custom state's own outgoing table is indexed by the target
            // category.
            return customState.ToTransitions.Transitions[(int)nextState.Category].Transition;
        }
        else if (!currentState.IsCustom && nextState.IsCustom)
        {
            var customState = m_track.AmbientMusicCustomDynamicStates.GetCustomState(nextState.Category, nextState.ID);

            if (customState == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition to custom state that does not exist (" + nextState.ID + ")", UIDebug.Department.Design, 10f);
                return null;
            }

            // Built-in to custom: the custom state's incoming table is indexed by the source
            // category.
            return customState.FromTransitions.Transitions[(int)currentState.Category].Transition;
        }
        else
        {
            var customState = m_track.AmbientMusicCustomDynamicStates.GetCustomState(nextState.Category, nextState.ID);

            if (customState == null)
            {
                UIDebug.LogOnScreenWarning("Dynamic music attempting to transition to custom state that does not exist (" + nextState.ID + ")", UIDebug.Department.Design, 10f);
                return null;
            }

            // Custom to custom: the pairing is looked up on the target state by the source state's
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
    /// Returns null when no track is assigned or the named custom state is missing.
    /// </summary>
    protected override RTPCValueSet GetRTPCValueSet(AmbientMusicState currentState)
    {
        if (m_track != null)
        {
            if (currentState.IsCustom)
            {
                var customState = m_track.AmbientMusicCustomDynamicStates.GetCustomState(currentState.Category, currentState.ID);

                if (customState == null)
                {
                    UIDebug.LogOnScreenWarning("Dynamic music attempting to transition to custom state that does not exist (" + currentState.ID + ")", UIDebug.Department.Design, 10f);
                    return null;
                }

                return customState.RTPCValueSet;
            }
            else
            {
                return m_track.AmbientMusicDynamicStates.States[(int)currentState.Category].DynamicState.RTPCValueSet;
            }
        }

        return null;
    }

    protected override string GetDebugName()
    {
        return "Ambient Music";
    }

    // Public Methods (8) 

    public override string GetDebugInfo()
    {
        string info = string.Empty;
        info += m_stateCategory.ToString() + "\n";
        info += base.GetDebugInfo();
        return info;
    }

    /// <summary>
    /// Play a scripted music state
    /// </summary>
    /// <param name="category"></param>
    /// <param name="id"></param>
    public void PlayScriptedState(AmbientMusicStateType category, string id)
    {
        // Duplicates are allowed and stack up. An empty id adds a built-in state for the category.
        m_scriptedStates[(int)category].Add(new AmbientMusicState(category, id));
    }

    /// <summary>
    /// Stop a scripted music state
    /// </summary>
    /// <param name="category"></param>
    /// <param name="id"></param>
    public void StopScriptedState(AmbientMusicStateType category, string id)
    {
        var scriptedStates = m_scriptedStates[(int)category];
        bool found = false;

        // Searching from the end removes only the most recently added matching entry. An id that
        // was played twice needs two stops.
        for (int i = scriptedStates.Count - 1; i >= 0; --i)
        {
            if (scriptedStates[i].Category == category && StringUtility.EqualOrdinal(scriptedStates[i].ID, id, true))
            {
                scriptedStates.RemoveAt(i);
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
    /// Update the ambient music for the level
    /// </summary>
    /// <param name="conditionalizedStates"></param>
    public void UpdateConditionalizedStates(DynamicAmbientMusicStateItem conditionalizedStates)
    {
        // Slot i reads StateIDs[i], so the item must hold at least three entries in the same
        // category order.
        for (int i = 0; i < m_conditionalizedStates.Length; ++i)
        {
            if (conditionalizedStates == null || string.IsNullOrEmpty(conditionalizedStates.StateIDs[i].ID))
            {
                m_conditionalizedStates[i] = null;
            }
            else if (m_conditionalizedStates[i] == null || !StringUtility.EqualOrdinal(m_conditionalizedStates[i].ID, conditionalizedStates.StateIDs[i].ID, true))
            {
                m_conditionalizedStates[i] = new AmbientMusicState(conditionalizedStates.StateIDs[i].State, conditionalizedStates.StateIDs[i].ID);
            }
        }
    }

    #endregion Methods 
}
