/*
 * Maps game UI events to audio. Most Play overloads use an enum value as an index into a list held
 * by the audio settings component, read that entry's event name and pass it to the global audio
 * manager. The settings are fetched anew on every access through m_defaultData, so each call uses
 * whatever the GameAudioManager holds at that moment. Window and movie events also start or stop
 * UI music with the entry's track and priority. Skill checks queue one delayed sound per check,
 * and the world map helpers choose land or water pathing sounds by transit mode. The constructor
 * sets Instance, so the most recently built object is the one reached statically.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;
using Game;
using Game.GameData;

public class UIAudioManager
{
	public UIAudioManager()
	{
		Instance = this;
	}

    #region Properties
    /// <summary>
    /// Not cached: every guard and every index below reads the settings anew. The getter
    /// dereferences the GameAudioManager singleton, so that manager must exist before any method
    /// here runs.
    /// </summary>
    UIAudioComponent m_defaultData { get { return SingletonBehavior<GameAudioManager>.Instance.settingsData.UIAudioComponent; } }
    public static UIAudioManager Instance { get; private set; }
    #endregion

    #region General Functionality
    /// <summary>
    /// Loads the UI sound bank named in the settings into the given bank. When either the bank or
    /// the settings are missing, the method returns without loading anything.
    /// </summary>
    public void PreloadDefaultData(AudioSoundBank globalSoundBank)
    {
        if (globalSoundBank == null || m_defaultData == null)
        {
            return;
        }

        globalSoundBank.LoadBank(m_defaultData.UISoundBank);
    }
    #endregion

    #region Event Triggers
    /// <summary>
    /// The enum value is the list index, so the order of UIAudioEventType members must match the
    /// order of the entries in UIAudioEventList. For example, a member with value 2 plays the entry
    /// at index 2. A missing settings object or list skips the sound.
    /// </summary>
    public void Play(UIAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.UIAudioEventList == null)
        {
            return;
        }

        UIAudioItem eventItem = m_defaultData.UIAudioEventList[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    /// <summary>
    /// Uses the same enum-as-index scheme as the UI overload, here against the stealth list; the
    /// quest, crafting and stronghold overloads below follow the same pattern.
    /// </summary>
    public void Play(StealthUIAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.StealthUIAudioEventList == null)
        {
            return;
        }

        StealthUIAudioItem eventItem = m_defaultData.StealthUIAudioEventList[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(QuestUIAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.QuestUIAudioEventList == null)
        {
            return;
        }

        QuestUIAudioItem eventItem = m_defaultData.QuestUIAudioEventList[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(CraftingUIAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.CraftingUIAudioEventList == null)
        {
            return;
        }

        CraftingUIAudioItem eventItem = m_defaultData.CraftingUIAudioEventList[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(StrongholdAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.StrongholdUIAudioEventList == null)
        {
            return;
        }

        StrongholdAudioItem eventItem = m_defaultData.StrongholdUIAudioEventList[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(MainMenuUIAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.MainMenuAudioEventList == null )
        {
            return;
        }

        // Here the list is a wrapper object and the array sits in its MainMenuAudioEvents field.
        // The guard above checks only the wrapper.
        MainMenuAudioItem eventItem = m_defaultData.MainMenuAudioEventList.MainMenuAudioEvents[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(ScriptedInteractionAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.ScriptedInteractionAudioEventList == null)
        {
            return;
        }
        // The same wrapper-then-array lookup as the main menu overload, using the scripted
        // interaction event array.
        ScriptedInteractionAudioItem eventItem = m_defaultData.ScriptedInteractionAudioEventList.ScriptedInteractionAudioEvents[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(WorldMapAudioEventType eventType)
    {
        if (m_defaultData == null || m_defaultData.WorldMapAudioEventList == null)
        {
            return;
        }

        WorldMapAudioItem eventItem = m_defaultData.WorldMapAudioEventList.WorldMapAudioEvents[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    /// <summary>
    /// Picks the movie's entry by the movie type's index. If that index is past the end, it falls
    /// back to the last entry and logs an error; for example, with three entries, movie type 5 uses
    /// entry 2. The start, end or skip sound of that entry is then played.
    /// </summary>
    public void Play(MovieType movieType, MovieEventType eventType)
    {
        MovieAudioItem eventItem;
        if ((int)movieType < m_defaultData.MovieAudioEventList.MovieAudioEvents.Length)
        {
            eventItem = m_defaultData.MovieAudioEventList.MovieAudioEvents[(int)movieType];
        }
        else
        {
            eventItem = m_defaultData.MovieAudioEventList.MovieAudioEvents[m_defaultData.MovieAudioEventList.MovieAudioEvents.Length - 1];
            Debug.LogError("Error: missing audio event list for movietype: " + movieType.ToString());
        }

        string audioEvent;
        switch (eventType)
        {
            case MovieEventType.Start: audioEvent = eventItem.StartAudioEvent; break;
            case MovieEventType.End: audioEvent = eventItem.EndAudioEvent; break;
            case MovieEventType.Skip: audioEvent = eventItem.SkipAudioEvent; break;
            default: audioEvent = string.Empty; break;
        }
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(audioEvent);

        string musicTrack = eventItem.MusicTrack;
        int musicPriority = eventItem.MusicPriority;
        // Only Start and End touch music. Start plays the entry's track at its priority, End stops
        // it with the same track and priority, and Skip changes no music here.
        switch (eventType)
        {
            case MovieEventType.Start: SingletonBehavior<GameMusicManager>.Instance.PlayUIMusic(musicTrack, musicPriority); break;
            case MovieEventType.End: SingletonBehavior<GameMusicManager>.Instance.StopUIMusic(musicTrack, musicPriority); break;
        }
    }

    /// <summary>
    /// Uses the same fallback as the movie overload: a window type past the end of
    /// WindowAudioEventLists uses the last entry and logs an error. Opening and closing the same
    /// window type read one entry, so the play and stop music calls receive an identical track and
    /// priority.
    /// </summary>
    public void Play(WindowType windowType, WindowEventType eventType)
    {
        if (m_defaultData == null)
        {
            return;
        }

        WindowAudioItem eventItem;
        if ((int)windowType < m_defaultData.WindowAudioEventLists.Length)
        {
            eventItem = m_defaultData.WindowAudioEventLists[(int)windowType];
        }
        else
        {
            eventItem = m_defaultData.WindowAudioEventLists[m_defaultData.WindowAudioEventLists.Length - 1];
            Debug.LogError("Error: Missing audio event list for windowtype: " + windowType.ToString());
        }

        string audioEvent;
        switch (eventType)
        {
            case WindowEventType.Open: audioEvent = eventItem.OpenAudioEvent; break;
            case WindowEventType.Close: audioEvent = eventItem.CloseAudioEvent; break;
            default: audioEvent = string.Empty; break;
        }
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(audioEvent);

        string musicTrack = eventItem.MusicTrack;
        int musicPriority = eventItem.MusicPriority;
        switch (eventType)
        {
            case WindowEventType.Open: SingletonBehavior<GameMusicManager>.Instance.PlayUIMusic(musicTrack, musicPriority); break;
            case WindowEventType.Close: SingletonBehavior<GameMusicManager>.Instance.StopUIMusic(musicTrack, musicPriority); break;
        }
    }

    /// <summary>
    /// The button event's enum value is the index. Nothing plays when the reference is null or
    /// empty, or when the index is at or past the array end; for example, event value 3 with a
    /// three-item list is skipped.
    /// </summary>
    public void Play(GameObject buttonObject, ButtonAudioEventListGameDataReference buttonAudioEventList, ButtonEventType eventType)
    {
        int eventIndex = (int)eventType;
        if (DataReference.IsNullOrEmpty(buttonAudioEventList) || eventIndex >= buttonAudioEventList.AudioEventList.Length)
        {
            return;
        }

        ButtonAudioItem eventItem = buttonAudioEventList.AudioEventList[eventIndex];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    public void Play(GameObject sliderObject, SliderAudioEventListGameDataReference sliderAudioEventList, SliderEventType eventType)
    {
        if (DataReference.IsNullOrEmpty(sliderAudioEventList))
        {
            return;
        }

        // The slider event's enum value picks the entry, the same index-by-enum scheme as the
        // other overloads.
        SliderAudioItem eventItem = sliderAudioEventList.AudioEventList[(int)eventType];
        SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventItem.AudioEvent);
    }

    /// <summary>
    /// Plays the UI audio for the skill checks in scripted interactions
    /// </summary>
    /// <param name="checks">The list of checks to perform</param>
    public void PlayScriptedInteractionCheck(ScriptedInteractionSuccessType successType, List<Game.UI.InteractionStatCheck> checks)
    {
        //Play the overall success event for base
        
        ScriptedInteractionAudioEventType eventType;
        // Maps the interaction outcome onto the audio event of the same name. Any outcome not
        // listed falls back to the failure sound.
        switch (successType)
        {
            case ScriptedInteractionSuccessType.Failure: eventType = ScriptedInteractionAudioEventType.Failure; break;
            case ScriptedInteractionSuccessType.PartialSuccess: eventType = ScriptedInteractionAudioEventType.PartialSuccess; break;
            case ScriptedInteractionSuccessType.Success: eventType = ScriptedInteractionAudioEventType.Success; break;
            case ScriptedInteractionSuccessType.CompleteSuccess: eventType = ScriptedInteractionAudioEventType.CompleteSuccess; break;
            default: eventType = ScriptedInteractionAudioEventType.Failure; break;
        }
        // The overall result sounds right away, before any per-check sound is queued.
        Play(eventType);

        // Per-check sounds are staggered. The first waits the initial delay and each later one
        // adds the step delay, so with an initial delay of 0.5 and a step of 0.25, three checks
        // play at 0.5, 0.75 and 1.0.
        float delay = m_defaultData.ScriptedInteractionAudioEventList.ScriptedInteractionCheckInitialDelay;
        for (int i = 0; i< checks.Count; i++)
        {
            Game.UI.InteractionStatCheck check = checks[i];
            // Only skill checks can carry their own sounds. Other checks, and skill checks whose
            // skill or audio list is empty, use the default check sounds.
            Game.UI.InteractionSkillCheck skillCheck = check as Game.UI.InteractionSkillCheck;

            ScriptedInteractionCheckAudioEventListStructure eventList;
            if(skillCheck != null && !DataObject.IsNullOrEmpty(skillCheck.Skill) && !DataObject.IsNullOrEmpty(skillCheck.Skill.AudioEventList))
            {
                eventList = skillCheck.Skill.AudioEventList.ScriptedInteractionCheckAudioEventList;
            }
            else
            {
                eventList = m_defaultData.ScriptedInteractionAudioEventList.ScriptedInteractionCheckAudioEventList;
            }

            if(check.IsSuccess)
            {
                SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventList.SuccessAudioEvent, delay, true);
            }
            else
            {
                SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(eventList.FailureAudioEvent, delay, true);
            }

            // The delay grows after every check, whether it passed or failed, so the spacing stays
            // even.
            delay += m_defaultData.ScriptedInteractionAudioEventList.ScriptedInteractionCheckDelay;
        }
    }

    /// <summary>
    /// Plays the destination-selected cue, then the Begin part of the land or water pathing set for
    /// the transit mode. The pathing part is skipped when the global audio manager instance tests
    /// false.
    /// </summary>
    public void PlayWorldMapPathingBegin(WorldMapTransitMode transitMode)
    {
        Play(WorldMapAudioEventType.DestinationSelected);

        MultiSoundEvent multiSoundEvent = GetPathingAudioEvents(transitMode);

        if (SingletonBehavior<GlobalAudioManager>.Instance)
        {
            SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvent(multiSoundEvent, GlobalAudioManager.MultiSoundEventType.Begin);
        }
    }

    /// <summary>
    /// NOTE: This really means "at the end of the pathing animation" - not necessarily when the player arrives at his destination.
    /// </summary>
    public void PlayWorldMapPathingEndEarly(WorldMapTransitMode transitMode)
    {
        MultiSoundEvent multiSoundEvent = GetPathingAudioEvents(transitMode);

        if (SingletonBehavior<GlobalAudioManager>.Instance)
        {
            SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvent(multiSoundEvent, GlobalAudioManager.MultiSoundEventType.EndEarly);
        }
    }

    /// <summary>
    /// Chooses the set by transit mode just as Begin does, so passing the same mode pairs these End
    /// sounds with the Begin sounds already played.
    /// </summary>
    public void PlayWorldMapPathingEnd(WorldMapTransitMode transitMode)
    {
        MultiSoundEvent multiSoundEvent = GetPathingAudioEvents(transitMode);

        if (SingletonBehavior<GlobalAudioManager>.Instance)
        {
            SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvent(multiSoundEvent, GlobalAudioManager.MultiSoundEventType.End);
        }
    }

    public void PlayWorldMapChangeTransitMode(WorldMapTransitMode transitMode)
    {
        // Switching to Sailing plays the land-to-water transition and switching to Walking plays
        // the water-to-land one. Any other mode plays nothing.
        switch (transitMode)
        {
            case WorldMapTransitMode.Sailing:
            {
                Play(WorldMapAudioEventType.TransitionLandToWater);
                break;
            }
            case WorldMapTransitMode.Walking:
            {
                Play(WorldMapAudioEventType.TransitionWaterToLand);
                break;
            }
            default:
                break;
        }
    }

    public void PlayWorldMapEncounterTrigger(WorldMapEncounterGameData encounter)
    {
        if (DataObject.IsNullOrEmpty(encounter))
        {
            return;
        }

        // An encounter's own AudioEvent takes priority. Without one, a generic cue is chosen by
        // checking the scripted interaction first, then the biome, then falling back to a general
        // cue, so an encounter with both a scripted interaction and a biome plays the scripted
        // interaction cue.
        if(string.IsNullOrEmpty(encounter.AudioEvent))
        {
            if (!encounter.ScriptedInteraction.IsEmpty())
            {
                Play(WorldMapAudioEventType.EncounterTriggeredScriptedInteraction);
            }
            else if (!encounter.Biome.IsEmpty())
            {
                Play(WorldMapAudioEventType.EncounterTriggeredSceneTransition);
            }
            else
            {
                Play(WorldMapAudioEventType.EncounterTriggeredGeneral);
            }
        }
        else if (SingletonBehavior<GlobalAudioManager>.Instance)
        {
            SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(encounter.AudioEvent);
        }

    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Sailing selects the water pathing set and Walking selects the land set. Any other mode
    /// returns null, and the pathing methods pass that result on unchanged.
    /// </summary>
    private MultiSoundEvent GetPathingAudioEvents(WorldMapTransitMode transitMode)
    {
        switch (transitMode)
        {
            case WorldMapTransitMode.Sailing:
            {
                return m_defaultData.WorldMapAudioEventList.WaterPathingAudioEvents;
            }
            case WorldMapTransitMode.Walking:
            {
                return m_defaultData.WorldMapAudioEventList.LandPathingAudioEvents;
            }
        }

        return null;
    }
    #endregion
}
