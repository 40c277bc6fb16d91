using Game;
using Game.GameData;

using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Manages weather reactions animation
/// </summary>
public class WeatherAnimationManager
{
    private static int s_environmentTriggerHash = Animator.StringToHash("EnvironmentTrigger");

    /// <summary>Active reaction types, kept in ascending priority order</summary>
    private List<EnvironmentAnimType>   m_reactionTypes = new List<EnvironmentAnimType>();

    /// <summary>The animation type that is taking priority and is currently active</summary>
    private EnvironmentAnimType CurrentReactionType
    {
        get
        {
            if (m_reactionTypes.Count == 0)
            {
                return EnvironmentAnimType.None;
            }
            return m_reactionTypes[m_reactionTypes.Count - 1];
        }
    }

    /// <summary>Animation settings to use</summary>
    private WeatherAnimationSettings m_settings;

    /// <summary>Whether we have a precipitation reaction queued to happen in the next frame, so that we can wait for all precipitation transitions to finish first</summary>
    private bool m_reactionQueued = false;

    /// <summary>Initialize weather animation manager</summary>
    public void Initialize()
    {
        m_settings = GlobalGameSettingsGameData.Instance.AnimationSettings;
    }

    /// <summary>Update function to be called during the game loop</summary>
    public void Update()
    {
        if (m_reactionQueued)
        {
            TriggerStartPrecipitationReaction();
            m_reactionQueued = false;
        }
    }

    /// <summary>
    /// Handle the transition between two precipitation types
    /// </summary>
    public void HandlePrecipitationTransition(PrecipitationType before, PrecipitationType after)
    {
        if (WeatherManager.Instance.IsIndoors)
        {
            return; // Do nothing and do default idle behavior, as we do not track party reaction through updates within the indoors
        }

        if (before != after)
        {
            // Transition TO precipitation from dry
            if (before == PrecipitationType.None)
            {
                // Make sure the override will take place on the next frame, so that we can wait for all precipitation to finish transitioning first before making our reaction decision
                BeginEnvironmentReaction(EnvironmentAnimType.Precipitation);
                m_reactionQueued = true;
            }
            // Transition FROM precipitation to dry
            else if (after == PrecipitationType.None)
            {
                EndEnvironmentReaction(EnvironmentAnimType.Precipitation);
            }
        }
        else if (GameState.LoadedGame)
        {
            //Make sure that when we exit saved state after loading a save that our weather animations are already active. Otherwise we never end up becoming active until we transition animations later on
            if (after != PrecipitationType.None)
            {
                SetEnvironment(EnvironmentAnimType.Precipitation);
            }
        }
    }

    /// <summary>
    /// Start an environment reaction applied to all party members
    /// </summary>
    private void BeginEnvironmentReaction(EnvironmentAnimType reactionType)
    {
        AddReactionType(reactionType);

        // Only update the reactions if we are current the highest priority type
        EnvironmentAnimType current = CurrentReactionType;
        if (current == reactionType)
        {
            // Set the new environment
            SetEnvironment(current);
        }
    }

    /// <summary>
    /// End the active environment reaction to all party members
    /// </summary>
    private void EndEnvironmentReaction(EnvironmentAnimType reactionType)
    {
        EnvironmentAnimType  before = CurrentReactionType;
        RemoveReactionType(reactionType);
        EnvironmentAnimType  after = CurrentReactionType;

        // If the current reaction type changed, apply the new reaction
        if (after != before)
        {
            // Set the new environment
            SetEnvironment(after);
        }
    }

    private void AddReactionType(EnvironmentAnimType reactionType)
    {
        m_reactionTypes.Add(reactionType);
        m_reactionTypes.Sort((x, y) => x.CompareTo(y));
    }

    private void RemoveReactionType(EnvironmentAnimType reactionType)
    {
        m_reactionTypes.Remove(reactionType);
    }

    private void SetEnvironment(EnvironmentAnimType reactionType)
    {
        var factions = Faction.ActiveFactionComponents;
        for (int i = 0; i < factions.Count; i++)
        {
            if (reactionType != EnvironmentAnimType.None && factions[i].PartyMember != null)
            {
                continue;
            }

            AnimationController animController = factions[i].AnimationController;
            if (animController != null)
            {
                if (animController.RandomInterval <= m_settings.ReacterProportion || reactionType == EnvironmentAnimType.None)
                {
                    animController.SetEnvironment(reactionType);
                }
            }
        }
    }

    /// <summary>Trigger a reaction once as precipitation starts</summary>
    private void TriggerStartPrecipitationReaction()
    {
        // If party memebers do not have the reaction then fall back to regular idle behavior
        // Only do this for non-party members, and only do this every X amount of times
        var factions = Faction.ActiveFactionComponents;
        for (int i = 0; i < factions.Count; i++)
        {
            if (factions[i].PartyMember == null)
            {
                AnimationController animController = factions[i].AnimationController;
                if (animController != null && animController.Avatar != null)
                {
                    if (animController.RandomInterval <= m_settings.ReacterProportion)
                    {
                        animController.PlayDelayedTrigger(s_environmentTriggerHash, Random.Range(m_settings.MinimumReactionDelay, m_settings.MaximumReactionDelay));
                    }
                }
            }

            if (!GameState.IsLoading)
            {
                if (factions[i].PartyMember != null)
                {
                    ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.WeatherChanged, factions[i].gameObject, false);
                }
                else
                {
                    ChatterManager.Instance.StartNPCReactiveBarkChatter(ChatterEventType.WeatherChanged, factions[i].gameObject);
                }
            }
        }
    }

    public void Reset()
    {
        m_reactionQueued = false;
        m_reactionTypes.Clear();
    }

    public string GetDebugInfo()
    {
        if (m_reactionTypes.Count > 0)
        {
            return GetActiveDebugInfo();
        }

        return "Inactive";
    }

    private string GetActiveDebugInfo()
    {
        string reportedReaction = "Reactions: ";
        // Intentionaly in descending priority order so the highest priority is shown first
        for (int i = m_reactionTypes.Count - 1; i >= 0; i--)
        {
            reportedReaction += m_reactionTypes[i].ToString() + " ";
        }

        return reportedReaction;
    }
}
