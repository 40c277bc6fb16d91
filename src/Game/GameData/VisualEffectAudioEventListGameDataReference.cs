/*
 * Defines a visual effect's audio event list data type, built on AudioEventListGameData, and a
 * serializable reference that resolves it by ID. The data object links its
 * VisualEffectAudioEventListComponent in AssignComponentLinks and forwards the activate, active
 * and deactivate sound event arrays and the duration settings. The reference loads the object on
 * first access, caches it, substitutes the shared Empty object when the lookup fails, and exposes
 * both the visual effect component and the inherited AudioEventListComponent through that cache.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    /// <summary>
    /// Extends AudioEventListGameData, so base.AssignComponentLinks links the inherited audio list
    /// component before this class links its own.
    /// </summary>
    public class VisualEffectAudioEventListGameData : AudioEventListGameData
    {
        public const string DataTypeID = "11c7e0d2-dd26-4488-8d43-3d246b602d47";
        public const string BundleName = "audio";
        public VisualEffectAudioEventListGameData() { }
        /// <summary>
        /// Holds the lazily created fallback returned by Empty; one instance serves every failed
        /// lookup of this type.
        /// </summary>
        private static VisualEffectAudioEventListGameData s_empty = null;
        public VisualEffectAudioEventListComponent VisualEffectAudioEventListComponent {get; private set;}
        public static VisualEffectAudioEventListGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VisualEffectAudioEventListGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// Each field forwards to VisualEffectAudioEventListComponent, which stays null until
        /// AssignComponentLinks has run.
        /// </summary>
        public DelayedSoundEvent[]  ActivateAudioEvents { get { return VisualEffectAudioEventListComponent.ActivateAudioEvents; } }
        public LoopingSoundEvent[]  ActiveAudioEvents { get { return VisualEffectAudioEventListComponent.ActiveAudioEvents; } }
        public DelayedSoundEvent[]  DeactivateAudioEvents { get { return VisualEffectAudioEventListComponent.DeactivateAudioEvents; } }
        /// <summary>
        /// Read together with Duration below; both come from the same component and this class does
        /// not combine them.
        /// </summary>
        public bool  OverrideDuration { get { return VisualEffectAudioEventListComponent.OverrideDuration; } }
        public float  Duration { get { return VisualEffectAudioEventListComponent.Duration; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // When no such component is attached, VisualEffectAudioEventListComponent.Empty stands
            // in, so the forwarding fields above still return values.
            VisualEffectAudioEventListComponent = GetComponent(typeof(VisualEffectAudioEventListComponent)) as VisualEffectAudioEventListComponent;
            if( VisualEffectAudioEventListComponent == null )
            {
                VisualEffectAudioEventListComponent = GameData.VisualEffectAudioEventListComponent.Empty;
            }
        }
    }

    [Serializable]
    public class VisualEffectAudioEventListGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null only before the first AssignReference call; every path through AssignReference
        /// leaves it non-null.
        /// </summary>
        private VisualEffectAudioEventListGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VisualEffectAudioEventListGameData.DataTypeID ),
        };
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// Caches on first use: with m_data null, AssignReference runs once and the result is
        /// returned from then on.
        /// </summary>
        public VisualEffectAudioEventListGameData Data
        {
            get
            {
                if( m_data != null )
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // An ID naming an object of another data type casts to null, the same as a missing ID.
            m_data = ResourceManager.GetGameDataObject( ID ) as VisualEffectAudioEventListGameData;
            if( m_data == null )
            {
                m_data = VisualEffectAudioEventListGameData.Empty;
                // During play a failed ID is cleared to Guid.Empty; outside play mode the stored
                // ID is kept.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        public VisualEffectAudioEventListComponent VisualEffectAudioEventListComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VisualEffectAudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VisualEffectAudioEventListComponent;
                }
            }
        }
        /// <summary>
        /// The audio list component comes from the AudioEventListGameData base of the resolved
        /// object, and resolves lazily like the other getters.
        /// </summary>
        public AudioEventListComponent AudioEventListComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.AudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.AudioEventListComponent;
                }
            }
        }
        /// <summary>
        /// All five fields read through the VisualEffectAudioEventListComponent getter above, so
        /// any of them can trigger the first lookup.
        /// </summary>
        public DelayedSoundEvent[]  ActivateAudioEvents { get { return VisualEffectAudioEventListComponent.ActivateAudioEvents; } }
        public LoopingSoundEvent[]  ActiveAudioEvents { get { return VisualEffectAudioEventListComponent.ActiveAudioEvents; } }
        public DelayedSoundEvent[]  DeactivateAudioEvents { get { return VisualEffectAudioEventListComponent.DeactivateAudioEvents; } }
        public bool  OverrideDuration { get { return VisualEffectAudioEventListComponent.OverrideDuration; } }
        public float  Duration { get { return VisualEffectAudioEventListComponent.Duration; } }
    }
}
