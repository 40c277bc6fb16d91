/*
 * Exposes a status-effect audio component's event arrays and its unload bank delay. Delayed events
 * cover activate, proc, trigger on, trigger off and deactivate, and looping events cover active
 * and triggering. The data object extends AudioEventListGameData, links that component in
 * AssignComponentLinks and falls back to the component's Empty. The reference class resolves its
 * ID through ResourceManager lazily, caches the data, and also forwards the inherited
 * AudioEventListComponent.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class StatusEffectAudioEventListGameData : AudioEventListGameData
    {
        public const string DataTypeID = "a52300cc-6599-4454-94ce-aea624509f09";
        public const string BundleName = "audio";

        public StatusEffectAudioEventListGameData() { }
        
        static StatusEffectAudioEventListGameData s_empty = null;
        /// <summary>
        /// Built on first access and reused, so every lookup that fails in this file's reference
        /// class receives this same object.
        /// </summary>
        public static StatusEffectAudioEventListGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffectAudioEventListGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }

        
        public StatusEffectAudioEventListComponent StatusEffectAudioEventListComponent { get; private set; }

        /// <summary>
        /// These getters need AssignComponentLinks to have run first, because until then the
        /// component property is null.
        /// </summary>
        public DelayedSoundEvent[] ActivateAudioEvents { get { return StatusEffectAudioEventListComponent.ActivateAudioEvents; } }

        public LoopingSoundEvent[] ActiveAudioEvents { get { return StatusEffectAudioEventListComponent.ActiveAudioEvents; } }

        public DelayedSoundEvent[] ProcAudioEvents { get { return StatusEffectAudioEventListComponent.ProcAudioEvents; } }

        public DelayedSoundEvent[] TriggerOnAudioEvents { get { return StatusEffectAudioEventListComponent.TriggerOnAudioEvents; } }

        public LoopingSoundEvent[] TriggeringAudioEvents { get { return StatusEffectAudioEventListComponent.TriggeringAudioEvents; } }

        public DelayedSoundEvent[] TriggerOffAudioEvents { get { return StatusEffectAudioEventListComponent.TriggerOffAudioEvents; } }

        public DelayedSoundEvent[] DeactivateAudioEvents { get { return StatusEffectAudioEventListComponent.DeactivateAudioEvents; } }

        public float UnloadBankDelay { get { return StatusEffectAudioEventListComponent.UnloadBankDelay; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            StatusEffectAudioEventListComponent = GetComponent(typeof(StatusEffectAudioEventListComponent)) as StatusEffectAudioEventListComponent;
            // Substituting the component's Empty means the event-array getters above never
            // dereference a null component.
            if (StatusEffectAudioEventListComponent == null)
                StatusEffectAudioEventListComponent = StatusEffectAudioEventListComponent.Empty;
        }

    }

    [Serializable]
    public class StatusEffectAudioEventListGameDataReference : GameDataReference
    {
        StatusEffectAudioEventListGameData m_data = null;

        public StatusEffectAudioEventListGameDataReference() { }
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public StatusEffectAudioEventListGameData Data
        {
            get 
            { 
                if (m_data != null) return m_data; 
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as-cast returns null when ResourceManager finds nothing or finds data of another
            // type, and both cases fall back to Empty.
            m_data = ResourceManager.GetGameDataObject(ID) as StatusEffectAudioEventListGameData;
            if (m_data == null)
            {
                m_data = StatusEffectAudioEventListGameData.Empty;
                // Outside play mode the ID stays as stored, so the ID is cleared after a miss only
                // while the game is running.
                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }
        
        /// <summary>
        /// Resolves lazily on first read; since AssignReference always leaves m_data set, later
        /// reads of this and the other getters skip the lookup.
        /// </summary>
        public StatusEffectAudioEventListComponent StatusEffectAudioEventListComponent { get { if (m_data != null) { return m_data.StatusEffectAudioEventListComponent; } AssignReference(); return m_data.StatusEffectAudioEventListComponent; } }
        /// <summary>
        /// Comes from the AudioEventListGameData base, giving callers the generic audio list
        /// alongside the status-effect one.
        /// </summary>
        public AudioEventListComponent AudioEventListComponent { get { if (m_data != null) { return m_data.AudioEventListComponent; } AssignReference(); return m_data.AudioEventListComponent; } }
        public DelayedSoundEvent[] ActivateAudioEvents { get { return StatusEffectAudioEventListComponent.ActivateAudioEvents; } }

        public LoopingSoundEvent[] ActiveAudioEvents { get { return StatusEffectAudioEventListComponent.ActiveAudioEvents; } }

        public DelayedSoundEvent[] ProcAudioEvents { get { return StatusEffectAudioEventListComponent.ProcAudioEvents; } }

        public DelayedSoundEvent[] TriggerOnAudioEvents { get { return StatusEffectAudioEventListComponent.TriggerOnAudioEvents; } }

        public LoopingSoundEvent[] TriggeringAudioEvents { get { return StatusEffectAudioEventListComponent.TriggeringAudioEvents; } }

        public DelayedSoundEvent[] TriggerOffAudioEvents { get { return StatusEffectAudioEventListComponent.TriggerOffAudioEvents; } }

        public DelayedSoundEvent[] DeactivateAudioEvents { get { return StatusEffectAudioEventListComponent.DeactivateAudioEvents; } }

        public float UnloadBankDelay { get { return StatusEffectAudioEventListComponent.UnloadBankDelay; } }

        #region Static Members

        /// <summary>
        /// Built once from DataTypeID, and GetDataTypes hands back this same array on every call.
        /// </summary>
        static Guid[] s_dataTypeIDs = new Guid[]{ new Guid(StatusEffectAudioEventListGameData.DataTypeID) };

        #endregion
    }
}
