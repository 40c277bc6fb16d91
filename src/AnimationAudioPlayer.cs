/*
 * Turns animation events on a character into sound. It builds lookup tables from an animation
 * audio event list, taken from the character's stats or else from its creature type. It then
 * answers the animation controller's audio, footstep, jostle and parry events by playing the
 * matching event on this object. Footsteps are keyed by the ground material under the character
 * and set a movement-type parameter first, while jostles play foley for the chest armour's
 * material. The tables are filled by SetAnimationAudioData and cleared only by Reinitialize, and
 * footstep and jostle sounds are skipped while the Mover reports the character off screen.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.GameData;
using Game;
using Onyx;
using SystemMath = System.Math;


/// <summary>
/// This plays animation audio events and materials
/// </summary>
[RequireComponent(typeof (Game.AnimationController))]
[RequireComponent(typeof (AudioEmitter))]
public class AnimationAudioPlayer : OnyxBehavior
{
    /// <summary>
    /// Cached in CacheComponents; any of them may be null, and each use below checks before reading
    /// it.
    /// </summary>
    CharacterStats m_stats;
    Equipment m_equipment;
    AnimationController m_animationController;
    Mover m_mover;

    /// <summary>
    /// Event list the tables were last built from; when it is null or empty, bank loading,
    /// unloading and table filling all do nothing.
    /// </summary>
    AnimationAudioEventListGameData m_audioEventList;

    /// <summary>
    /// Keyed by the entry string sent with OnEventAudio; for each key the first item added wins,
    /// and later duplicates are only logged.
    /// </summary>
    Dictionary <string, AnimationAudioItem> m_animationAudioEvents = new Dictionary<string, AnimationAudioItem>();
    /// <summary>
    /// Enter/exit event pairs per AI event type, read by PlayAIEventEnter and PlayAIEventExit.
    /// </summary>
    Dictionary <AnimationAIAudioEventType, AnimationAIAudioItem> m_animationAIAudioEvents = DictionaryHelper.CreateWithEnumKey<AnimationAIAudioEventType, AnimationAIAudioItem>();
    /// <summary>
    /// One footstep event per ground material; a material with no entry plays nothing.
    /// </summary>
    Dictionary <GroundMaterialType, FootstepAudioItem> m_footstepAudioEvents = DictionaryHelper.CreateWithEnumKey<GroundMaterialType, FootstepAudioItem>();
    /// <summary>
    /// One foley event per armour material, looked up from the chest item on each jostle.
    /// </summary>
    Dictionary <ArmorMaterial, FoleyAudioItem> m_foleyAudioEvents = DictionaryHelper.CreateWithEnumKey<ArmorMaterial, FoleyAudioItem>();

    /// <summary>
    /// Each value is sent as a float to the movement-type parameter, so the order matters: Run 0,
    /// Slog 1, Stealth 2, Walk 3.
    /// </summary>
    public enum FootstepType
    {
        Run = 0,
        Slog,
        Stealth,
        Walk,
    }

    /// <summary>
    /// Reinitializes on new character.
    /// </summary>
    public void Reinitialize()
    {
        // Clearing first matters because SetAnimationAudioData only adds to the tables; without it
        // the previous character's entries would stay and block the new character's entries for
        // the same keys.
        m_audioEventList = null;
        m_animationAudioEvents.Clear();
        m_animationAIAudioEvents.Clear();
        m_footstepAudioEvents.Clear();
        m_foleyAudioEvents.Clear();
        Initialize();
    }

    public override void CacheComponents()
    {
        base.CacheComponents();

        m_stats = GetComponent<CharacterStats>();
        m_equipment = GetComponent<Equipment>();
        m_animationController = GetComponent<AnimationController>();
        m_mover = GetComponent<Mover>();
    }

    protected override void InitializeDefaultValues()
    {
        base.InitializeDefaultValues();

        Initialize();
    }

    protected override void Preactivate()
    {
        base.Preactivate();

        // Loads the chosen event list's sound bank on this object, only when a non-empty list was
        // set.
        if (!DataObject.IsNullOrEmpty (m_audioEventList))
        {
            m_audioEventList.LoadBank(gameObject);
        }
    }

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        // These subscriptions are removed one for one in OnyxDestroy, so the controller keeps no
        // handlers pointing at a destroyed player.
        if (m_animationController != null)
        {
            m_animationController.OnEventAudio += anim_OnEventAudio;
            m_animationController.OnEventFootstep += anim_OnEventFootstep;
            m_animationController.OnEventJostle += anim_OnEventJostle;
            m_animationController.OnEventParry += anim_OnEventParry;
        }
    }

    protected override void OnyxDestroy()
    {
        if (m_animationController != null)
        {
            m_animationController.OnEventAudio -= anim_OnEventAudio;
            m_animationController.OnEventFootstep -= anim_OnEventFootstep;
            m_animationController.OnEventJostle -= anim_OnEventJostle;
            m_animationController.OnEventParry -= anim_OnEventParry;
        }

        base.OnyxDestroy();
    }

    /// <summary>
    /// Plays the enter event of the type as a game-data event on this object; types with no entry
    /// are ignored.
    /// </summary>
    public void PlayAIEventEnter(AnimationAIAudioEventType eventType)
    {
        if (m_animationAIAudioEvents.ContainsKey(eventType))
        {
            DelayedSoundEvent enterEvent = m_animationAIAudioEvents[eventType].EnterAudioEvent;
            
            GlobalAudioManager.Instance.PlayGameDataEvent(enterEvent, gameObject);
        }
    }

    public void PlayAIEventExit(AnimationAIAudioEventType eventType)
    {
        if (m_animationAIAudioEvents.ContainsKey(eventType))
        {
            // The enter event is cancelled first, so an enter sound still waiting on its delay
            // does not play after the exit sound.
            DelayedSoundEvent enterEvent = m_animationAIAudioEvents[eventType].EnterAudioEvent;
            GlobalAudioManager.Instance.CancelDelayedEvent(enterEvent.AudioEvent, gameObject);

            DelayedSoundEvent exitEvent = m_animationAIAudioEvents[eventType].ExitAudioEvent;

            GlobalAudioManager.Instance.PlayGameDataEvent(exitEvent, gameObject);
        }
    }

    /// <summary>
    /// Unknown entry strings are ignored without a warning.
    /// </summary>
    void anim_OnEventAudio(GameObject sender, string entry)
    {
        AnimationAudioItem animItem = null;

        if (m_animationAudioEvents.TryGetValue(entry, out animItem))
        {        
            GlobalAudioManager.Instance.PlayEvent(animItem.AnimationAudioEvent, gameObject); 
        }
    }

    void anim_OnEventJostle(GameObject sender)
    {
        // A character with a Mover plays jostle foley only while on screen; one without a Mover
        // always plays it.
        if (m_mover && !m_mover.IsOnScreen(false))
        {
            return;
        }

        // Only the chest item's armour material chooses the foley; with no chest item, no armour
        // component or no entry for that material, nothing plays.
        if (m_equipment != null && m_equipment.CurrentItems != null && m_equipment.CurrentItems.Chest != null)
        {
            ArmorComponent armorComp =  m_equipment.CurrentItems.Chest.GetArmorComponent();

            if (armorComp != null)
            {
                if (m_foleyAudioEvents.ContainsKey(armorComp.ArmorMaterial))
                {
                    string foleyEvent = m_foleyAudioEvents[armorComp.ArmorMaterial].FoleyAudioEvent;

                    GlobalAudioManager.Instance.PlayEvent(foleyEvent, gameObject); 
                } 
            }
        }
    }

    void anim_OnEventFootstep(GameObject sender)
    {
        if (m_mover && !m_mover.IsOnScreen(false))
        {
            return;
        }

        // If the footstep map reports a material that has no entry, nothing plays and the movement
        // parameter is left unchanged.
        GroundMaterialType currentMat = FindCurrentMaterial();

        if (m_footstepAudioEvents.ContainsKey(currentMat))
        {
            // The movement type is set on this object before the event plays, so the step event is
            // played with that parameter value.
            SetFootstepType();
            string footEvent = m_footstepAudioEvents[currentMat].FootstepAudioEvent;
            GlobalAudioManager.Instance.PlayEvent(footEvent, gameObject);
        }
    }

    void anim_OnEventParry(GameObject sender, Weapon weaponToParryAgainst)
    {
        // Parry sounds come from the weapon audio manager and depend on the weapon being parried
        // against, not on this object's event list.
        WeaponAudioManager.Instance.PlayParry(weaponToParryAgainst, gameObject);
    }

    /// <summary>
    /// Picks data in priority order: the stats' own animation audio data, then the creature type's
    /// event list, otherwise the Empty list; neither source is tried unless CharacterStatsData is
    /// set.
    /// </summary>
    public AnimationAudioEventListGameData GetDefaultAnimationAudioData()
    {
        if (m_stats !=  null && !DataReference.IsNullOrEmpty(m_stats.CharacterStatsData))
        {
            if (!DataObject.IsNullOrEmpty(m_stats.AnimationAudioData))
            {
                return m_stats.AnimationAudioData;
            }
            else if (!DataObject.IsNullOrEmpty(m_stats.CharacterStatsData.CreatureTypeGD) && 
                     !DataObject.IsNullOrEmpty(m_stats.CharacterStatsData.CreatureTypeGD.AnimationAudioEventList))
            {
                return m_stats.CharacterStatsData.CreatureTypeGD.AnimationAudioEventList;
            }
        }

        return AnimationAudioEventListGameData.Empty;
    }

    /// <summary>
    /// Merges the list into the four tables without clearing them, keeping the first item per key.
    /// It also sets the gender parameter (1 for Female, 0 otherwise) whenever stats exist, even
    /// when the list is empty.
    /// </summary>
    public void SetAnimationAudioData(AnimationAudioEventListGameData animationAudioEventList)
    {
        m_audioEventList = animationAudioEventList;

        if (m_stats != null)
        {
            GlobalAudioManager.Instance.SetParameter (GameAudioManager.Instance.settingsData.FoleySettingsAudioComponent.Gender, (m_stats.Gender == Gender.Female) ? 1 : 0, gameObject);
        }

        if (!DataObject.IsNullOrEmpty (m_audioEventList))
        {
            if (m_audioEventList.AnimationAudioEvents != null)
            {
                foreach (AnimationAudioItem audioItem in m_audioEventList.AnimationAudioEvents)
                {
                    if (!m_animationAudioEvents.ContainsKey(audioItem.AnimationEvent))
                    {
                        m_animationAudioEvents.Add(audioItem.AnimationEvent, audioItem);
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate animation audio event '" + audioItem.AnimationEvent + "' found on '" + GameUtilities.GetDebugNameAndType(m_audioEventList) + "'.");
                    }
                }
            }

            if (m_audioEventList.AnimationAIAudioEvents != null)
            {
                foreach (AnimationAIAudioItem audioItem in m_audioEventList.AnimationAIAudioEvents)
                {
                    if (!m_animationAIAudioEvents.ContainsKey(audioItem.AnimationAIAudioEventType))
                    {
                        m_animationAIAudioEvents.Add(audioItem.AnimationAIAudioEventType, audioItem);
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate animation AI audio event '" + audioItem.AnimationAIAudioEventType + "' found on '" + GameUtilities.GetDebugNameAndType(m_audioEventList) + "'.");
                    }
                }
            }

            if (m_audioEventList.FootstepAudioEvents != null)
            {
                foreach (FootstepAudioItem audioItem in m_audioEventList.FootstepAudioEvents)
                {
                    if (!m_footstepAudioEvents.ContainsKey(audioItem.GroundMaterialType))
                    {
                        m_footstepAudioEvents.Add(audioItem.GroundMaterialType, audioItem);
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate footstep audio event '" + audioItem.GroundMaterialType + "' found on '" + GameUtilities.GetDebugNameAndType(m_audioEventList) + "'.");
                    }
                }            
            }

            if (m_audioEventList.FoleyAudioEvents != null)
            {
                foreach (FoleyAudioItem audioItem in m_audioEventList.FoleyAudioEvents)
                {
                    if (!m_foleyAudioEvents.ContainsKey(audioItem.ArmorMaterialType))
                    {
                        m_foleyAudioEvents.Add(audioItem.ArmorMaterialType, audioItem);
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate foley audio event '" + audioItem.ArmorMaterialType + "' found on '" + GameUtilities.GetDebugNameAndType(m_audioEventList) + "'.");
                    }
                }            
            }

        }            
    }

    /// <summary>
    /// Loads the current list's sound bank through the static helper; does nothing when no list is
    /// set.
    /// </summary>
    public void LoadBank()
    {
        if(!DataObject.IsNullOrEmpty(m_audioEventList))
        {
            AudioEventListGameData.LoadBank(gameObject, m_audioEventList.SoundBank);
        }
    }

    /// <summary>
    /// Mirror of LoadBank for the same bank; does nothing when no list is set.
    /// </summary>
    public void UnloadBank()
    {
        if (!DataObject.IsNullOrEmpty(m_audioEventList))
        {
            AudioEventListGameData.UnloadBank(gameObject, m_audioEventList.SoundBank);
        }
    }

    void Initialize()
    {
        SetAnimationAudioData(GetDefaultAnimationAudioData());
    }

    GroundMaterialType FindCurrentMaterial()
    {
        // Without a footstep map loader, every step counts as Default ground.
        if (FootstepMapLoader.Instance == null)
        {
            return GroundMaterialType.Default;
        }

        return FootstepMapLoader.Instance.GetMaterialAtPoint(transform.localPosition);
    }

    /// <summary>
    /// Checks run in priority order, so a character that is slogging and also in stealth reports
    /// Slog (1); with no Mover, or in none of these states, the value is Run (0).
    /// </summary>
    void SetFootstepType()
    {
        FootstepType type = FootstepType.Run;

        Mover mover = GetComponent<Mover>();
        if (mover)
        {
            if (mover.Slogging)
            {
                type = FootstepType.Slog;
            }
            else if (Stealth.IsInStealthMode(gameObject, false))
            {
                type = FootstepType.Stealth;
            }
            else if (mover.IsWalking)
            {
                type = FootstepType.Walk;
            }
        }

        GlobalAudioManager.Instance.SetParameter(GameAudioManager.Instance.settingsData.FoleySettingsAudioComponent.MovementType, (float)type, gameObject);
    }

    public string GetDebugText()
    {
        return "Ground Material - " + FindCurrentMaterial().ToString();
    }
}
