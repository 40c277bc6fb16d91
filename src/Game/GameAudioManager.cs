/*
 * Runs game-wide audio. On default initialization it loads the global sound and music banks,
 * preloads each sub-manager's data and subscribes to data reloads. On start it applies the saved
 * volumes and hooks the scene and first-level events that forward to the sub-managers. Each frame
 * it updates the game-state and camera-effects managers, and the listener manager in late update.
 * Pauses and state mixes are kept as stacks of which only the top entry is applied, so every push
 * needs a matching pop; a separate list tracks mixes that are switched on independently of the
 * stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game
{
    public class GameAudioManager : SingletonBehavior<GameAudioManager>
    {
        #region Sound Categories
        /// <summary>
        /// Count only marks the number of categories and has no volume parameter, so passing it to
        /// SetVolume throws KeyNotFoundException.
        /// </summary>
        public enum SoundCategory
        {
            Master,
            Music,
            Effects,
            Voice,
            Count
        }

        /// <summary>
        /// Bit flags, so one pause mask can name several categories; Master has no flag and is
        /// never paused by a mask.
        /// </summary>
        [System.Flags]
        public enum SoundCategoryFlag
        {
            Music = 1 << 0,
            Effects = 1 << 1,
            Voice = 1 << 2,
        }

        /// <summary>
        /// Parameter names set by SetVolume, mapped per category in VolumeCategoryParameters.
        /// </summary>
        const string PARAM_MASTER_VOLUME = "volume_master";
        const string PARAM_MUSIC_VOLUME = "volume_music";
        const string PARAM_EFFECTS_VOLUME = "volume_sfx";
        const string PARAM_VOICE_VOLUME = "volume_voice";

        /// <summary>
        /// Event names played by SetPauseMask to pause or resume each category.
        /// </summary>
        const string PAUSE_MUSIC = "Pause_music";
        const string PAUSE_EFFECTS = "Pause_sound";
        const string PAUSE_VOICE = "Pause_voice";

        const string RESUME_MUSIC = "Resume_music";
        const string RESUME_EFFECTS = "Resume_sound";
        const string RESUME_VOICE = "Resume_voice";

        readonly Dictionary<SoundCategory, string> VolumeCategoryParameters = new Dictionary<SoundCategory, string>()
        {
            {SoundCategory.Master, PARAM_MASTER_VOLUME},
            {SoundCategory.Music, PARAM_MUSIC_VOLUME},
            {SoundCategory.Effects, PARAM_EFFECTS_VOLUME},
            {SoundCategory.Voice, PARAM_VOICE_VOLUME}
        };

        /// <summary>
        /// Every SoundCategoryFlag value needs an entry in this map and in the resume map, because
        /// SetPauseMask looks each one up without a check.
        /// </summary>
        readonly Dictionary<SoundCategoryFlag, string> SoundCategoryPauseEvents = new Dictionary<SoundCategoryFlag, string>()
        {
            {SoundCategoryFlag.Music, PAUSE_MUSIC},
            {SoundCategoryFlag.Effects, PAUSE_EFFECTS},
            {SoundCategoryFlag.Voice, PAUSE_VOICE}
        };

        readonly Dictionary<SoundCategoryFlag, string> SoundCategoryResumeEvents = new Dictionary<SoundCategoryFlag, string>()
        {
            {SoundCategoryFlag.Music, RESUME_MUSIC},
            {SoundCategoryFlag.Effects, RESUME_EFFECTS},
            {SoundCategoryFlag.Voice, RESUME_VOICE}            
        };
        #endregion

        #region Serialized Data
        /// <summary>
        /// Supplies the global bank names, the resume-all and stop-all events, the mix
        /// activate/deactivate state values and the foley parameter names that AnimationAudioPlayer
        /// reads.
        /// </summary>
        public AudioManagerSettingsGameDataReference settingsData = new AudioManagerSettingsGameDataReference();
        #endregion

        #region Member Variables
        AudioSoundBank m_soundBank;

        /// <summary>
        /// Each entry is a full mask; only the top one is applied, and an empty stack means
        /// everything has been resumed.
        /// </summary>
        Stack<SoundCategoryFlag> m_pauseStack = new Stack<SoundCategoryFlag>();

        /// <summary>
        /// Mixes switched on independently of the stack; the same name may appear more than once.
        /// </summary>
        List<string> m_mixList = new List<string>();
        /// <summary>
        /// Only the top mix of this stack is in its activate state; those below stay deactivated
        /// until they return to the top.
        /// </summary>
        Stack<string> m_mixStateStack = new Stack<string>();
        #endregion

        #region Sub-Systems
        /// <summary>
        /// Sub-managers created with this manager; they get their preload, level-load and update
        /// calls from the methods below.
        /// </summary>
        AudioListenerManager m_listenerManager = new AudioListenerManager();
        WeaponAudioManager m_weaponAudioManager = new WeaponAudioManager();
        AbilityAudioManager m_abilityAudioManager = new AbilityAudioManager();        
        ConversationAudioManager m_conversationAudioManager = new ConversationAudioManager();
        GameStateAudioManager m_gameStateAudioManager = new GameStateAudioManager();
        UIAudioManager m_uiAudioManager = new UIAudioManager();
        ItemAudioManager m_itemAudioManager = new ItemAudioManager();
        CameraEffectsAudioManager m_cameraEffectsAudioManager = new CameraEffectsAudioManager();
        StatusEffectAudioManager m_statusEffectAudioManager = new StatusEffectAudioManager();
        VisualEffectAudioManager m_visualEffectAudioManager = new VisualEffectAudioManager();
        FootstepMapLoader m_footstepManager = new FootstepMapLoader();

        #endregion

        #region Properties
        public AudioSoundBank SoundBank
        {
            get { return m_soundBank; }
        }
        #endregion

        protected override void OnyxStart()
        {
            base.OnyxStart();

            // apply the static values from the game state as the GameAudioManager is the exception to the rule in the level loading process
            GameState.Option.ApplyVolume();

            // This manager needs to update before important items are destroyed.
            SceneLoadManager.Instance.OnScenesPreactivated.Subscribe(OnScenesPreactivated);
            // The first-level and scene-preactivate hooks forward to the conversation,
            // camera-effects, listener and footstep managers.
            GameState.OnFirstLevelLoaded += OnFirstLevelLoaded;
        }

        void OnFirstLevelLoaded(string scene)
        {
            m_conversationAudioManager.OnFirstLevelLoaded();
            m_cameraEffectsAudioManager.OnFirstLevelLoaded();
        }

        void OnScenesPreactivated()
        {
            // The manager isn't tied to any one level and controls the listeners in the scene,
            // so it is updated once the scenes have been preactivated
            m_listenerManager.OnLevelLoaded();
            m_footstepManager.OnLevelLoaded();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            m_gameStateAudioManager.Update();
            m_cameraEffectsAudioManager.Update();
        }

        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();

            // Update all the sub-managers that are tracking data
            m_listenerManager.Update();
        }

        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            MarkAsInstance();

            // Without an AudioSoundBank component no global banks load, and the sub-managers below
            // are preloaded with a null bank.
            m_soundBank = GetComponent<AudioSoundBank>();
            if (m_soundBank != null)
            {
                m_soundBank.LoadBank(settingsData.GlobalSoundBank);
                m_soundBank.LoadBank(settingsData.GlobalMusicBank);
            }

            // Load initial sound banks and events.
            m_weaponAudioManager.PreloadDefaultData(m_soundBank);
            m_abilityAudioManager.PreloadDefaultData(m_soundBank);            
            m_gameStateAudioManager.PreloadDefaultData(m_soundBank);
            m_uiAudioManager.PreloadDefaultData(m_soundBank);
            m_itemAudioManager.PreloadDefaultData(m_soundBank);
            m_cameraEffectsAudioManager.PreloadDefaultData(m_soundBank);
            m_statusEffectAudioManager.PreloadDefaultData(m_soundBank);
            m_visualEffectAudioManager.PreloadDefaultData(m_soundBank);
            m_footstepManager.PreloadDefaultData();
            m_listenerManager.PreloadDefaultData();

            // Reloaded game data refreshes only the footstep map defaults; this subscription is
            // removed in OnyxDestroy.
            ResourceManager.OnGameDataReloaded.Subscribe(OnGameDataReloaded);
        }

        void OnGameDataReloaded(string fileName)
        {
            m_footstepManager.UpdateDefaultData();
        }

        protected override void OnyxDestroy()
        {
            OnyxEventUtility.UnsubscribeSafe<System.Action<string>>(ResourceManager.OnGameDataReloaded, OnGameDataReloaded);
            GameState.OnFirstLevelLoaded -= OnFirstLevelLoaded;
            if (SceneLoadManager.Instance != null)
            {
                OnyxEventUtility.UnsubscribeSafe<System.Action>(SceneLoadManager.Instance.OnScenesPreactivated, OnScenesPreactivated);
            }

            base.OnyxDestroy();
        }

        public void SetVolume(SoundCategory volumeCategory, int value)
        {
            // Values are clamped to 0–100, so 150 sets 100 and -5 sets 0.
            value = Mathf.Clamp(value, 0, 100);

            GlobalAudioManager.Instance.SetParameter(VolumeCategoryParameters[volumeCategory], value);
        }

        /// <summary>
        /// The new mask replaces what the previous top applied: any category not in it is resumed,
        /// not left paused.
        /// </summary>
        public void PushPause(SoundCategoryFlag pauseFlags)
        {
            m_pauseStack.Push(pauseFlags);
            SetPauseMask(pauseFlags);
        }

        public SoundCategoryFlag PopPause()
        {
            if (m_pauseStack.Count > 0)
            {
                SoundCategoryFlag oldFlag = m_pauseStack.Pop();

                // After a pop the mask now on top is reapplied in full, and only an emptied stack
                // plays resume-all. For example, after pushing Music, then PushPauseAll, then
                // popping once, music stays paused while effects and voice resume.
                if (m_pauseStack.Count > 0)
                {
                    SetPauseMask(m_pauseStack.Peek());
                }
                else
                {
                    GlobalAudioManager.Instance.PlayEvent(settingsData.ResumeAllEvent, gameObject);
                }
                
                return oldFlag;
            }

            Debug.LogWarning("Attempting to pop pause state from an empty pause stack.");

            // An empty stack returns 0, a mask with no categories.
            return 0;
        }

        public void PushPauseAll()
        {
            PushPause(SoundCategoryFlag.Music | SoundCategoryFlag.Effects | SoundCategoryFlag.Voice);
        }

        /// <summary>
        /// Drops every pending pause and resumes everything at once; any later PopPause then finds
        /// an empty stack and only warns.
        /// </summary>
        public void ClearPauseStack()
        {
            Debug.LogWarning("Resuming all audio. " + m_pauseStack.Count.ToString() + " items were cleared from the audio pause stack!");

            m_pauseStack.Clear();

            GlobalAudioManager.Instance.PlayEvent(settingsData.ResumeAllEvent, null);
        }

        public void PushStateMix (string mix)
        {
            // The previous top is deactivated before the new mix is pushed and activated, so only
            // one stacked mix is active at a time.
            if (m_mixStateStack.Count > 0)
            {
                GlobalAudioManager.Instance.SetState(m_mixStateStack.Peek(), settingsData.MixDeactivateState);
            }

            m_mixStateStack.Push(mix);
            GlobalAudioManager.Instance.SetState(mix, settingsData.MixActivateState);
        }
        
        public void PopStateMix()
        {
            if (m_mixStateStack.Count > 0)
            {                
                string mix = m_mixStateStack.Pop();                
                GlobalAudioManager.Instance.SetState(mix, settingsData.MixDeactivateState);

                // Popping deactivates the removed mix and reactivates the one beneath it; popping
                // an empty stack only logs.
                if (m_mixStateStack.Count > 0)
                {
                    GlobalAudioManager.Instance.SetState(m_mixStateStack.Peek(), settingsData.MixActivateState);
                }

            }
            else
            {
                Debug.Log("Attempted to pop a mix state with an empty mix state stack. Check you push/pops");
            }
        }

        /// <summary>
        /// Pops one at a time, so each lower mix is briefly reactivated before its own pop
        /// deactivates it.
        /// </summary>
        public void ClearStateMixes()
        {
            while (m_mixStateStack.Count > 0)
            {
                PopStateMix();
            }            
        }

        /// <summary>
        /// Adds without checking for duplicates and sends the activate state every time.
        /// </summary>
        public void AddActiveMix(string mix)
        {
            m_mixList.Add(mix);
            GlobalAudioManager.Instance.SetState(mix, settingsData.MixActivateState);
        }

        /// <summary>
        /// Removes only one occurrence; a mix that is not in the list sends no state change.
        /// </summary>
        public void RemoveActiveMix(string mix)
        {
            if (m_mixList.Contains(mix))
            {                
                m_mixList.Remove(mix);
                GlobalAudioManager.Instance.SetState(mix, settingsData.MixDeactivateState);
            }
        }

        public bool IsMixActive(string mix)
        {
            return m_mixList.Contains(mix);
        }

        /// <summary>
        /// Sends the deactivate state for every entry, repeats included, before emptying the list.
        /// </summary>
        public void ClearActiveMixes()
        {
            for (int i = 0; i < m_mixList.Count; i++)
            {
                GlobalAudioManager.Instance.SetState(m_mixList[i], settingsData.MixDeactivateState);
            }

            m_mixList.Clear();            
        }

        /// <summary>
        /// Plays the stop-all-emitters event with no game object, and does nothing when there is no
        /// GlobalAudioManager.
        /// </summary>
        public void StopAllEmitters()
        {
            if (GlobalAudioManager.Instance)
            {
                GlobalAudioManager.Instance.PlayEvent(settingsData.StopAllEmittersEvent, null);
            }
        }

        /// <summary>
        /// Calls the Wwise sound engine directly to stop every event playing on the given game
        /// object.
        /// </summary>
        public static void StopAll(GameObject go)
        {
            AkSoundEngine.StopAll(go);
        }

        void SetPauseMask(SoundCategoryFlag pauseMask)
        {
            foreach (SoundCategoryFlag pauseFlag in System.Enum.GetValues(typeof(SoundCategoryFlag)))
            {
                // A flag counts as paused only when all its bits are in the mask; otherwise its
                // resume event plays. For example, a mask of Music|Voice plays Pause_music,
                // Resume_sound and Pause_voice.
                if ((pauseMask & pauseFlag) == pauseFlag)
                {
                    GlobalAudioManager.Instance.PlayEvent(SoundCategoryPauseEvents[pauseFlag], null);
                }
                else
                {
                    GlobalAudioManager.Instance.PlayEvent(SoundCategoryResumeEvents[pauseFlag], null);
                }
            }
        }

    }//end of GameAudioManager class    
}//end namespace Game
