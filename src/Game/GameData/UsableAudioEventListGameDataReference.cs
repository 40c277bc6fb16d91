/*
 * Turns a serialized game data ID into a UsableAudioEventListGameData object and exposes its
 * components and fields. The lookup is lazy: Data and the component getters call AssignReference
 * the first time m_data is null, and later reads reuse the cached object until AssignReference
 * runs again. A failed lookup stores the shared Empty object instead of null, so UsedAudioEvent
 * and UnloadBankDelay can read through the component without null checks of their own.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class UsableAudioEventListGameDataReference : GameDataReference
    {
        private UsableAudioEventListGameData m_data;
        /// <summary>
        /// The three data type IDs this reference reports through GetDataTypes; the same array
        /// instance is returned on every call.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( "4bce6685-5826-4801-9555-c8cfd34ba257" ),
           new Guid( "84a2b513-358b-45f0-a4e8-dc82af57e396" ),
           new Guid( "902c1ef3-2ecf-4d7a-aee8-1dbba96ae027" ),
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
        /// After the first read m_data is never null again, because AssignReference stores either
        /// the found object or Empty.
        /// </summary>
        public UsableAudioEventListGameData Data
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

            // The 'as' cast yields null both when no object exists for ID and when the object
            // found has another type, and both cases fall back to Empty.
            m_data = ResourceManager.GetGameDataObject( ID ) as UsableAudioEventListGameData;
            if( m_data == null )
            {
                m_data = UsableAudioEventListGameData.Empty;
                // Only at play time is the unresolved ID cleared to Guid.Empty; outside play mode
                // the stored ID stays as it was set.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Reads m_data directly instead of going through Data, with the same first-call
        /// AssignReference step.
        /// </summary>
        public UsableAudioEventListComponent UsableAudioEventListComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.UsableAudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.UsableAudioEventListComponent;
                }
            }
        }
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
        /// Both values go through the UsableAudioEventListComponent getter, so the first of these
        /// reads can trigger resolution of the reference.
        /// </summary>
        public String  UsedAudioEvent { get { return UsableAudioEventListComponent.UsedAudioEvent; } }

        public float  UnloadBankDelay { get { return UsableAudioEventListComponent.UnloadBankDelay; } }
    }

}
