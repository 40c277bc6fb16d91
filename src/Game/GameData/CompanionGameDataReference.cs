/*
 * Serializable GUID handle that lazily resolves to a CompanionGameData and forwards its companion
 * fields through CompanionComponent. Nothing is looked up until Data or CompanionComponent is
 * first read, which calls AssignReference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
    [System.Serializable]
    public class CompanionGameDataReference : Onyx.GameDataReference
    {
        /// <summary>
        /// Same GUID as CompanionGameData.DataTypeID, returned as the only accepted data type.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("c9a4135e-485f-4605-9da3-f562951d0b6f") };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        private CompanionGameData m_data;
        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public CompanionGameData Data
        {
            get
            {
                if (m_data != null) { return m_data; }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// When the lookup fails or yields another type, m_data becomes the shared Empty companion,
        /// and during play the ID is reset to Guid.Empty; outside play mode the ID is kept.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CompanionGameData;

            if (m_data == null)
            {
                m_data = CompanionGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Resolves on first use; after that m_data is set, so each forwarder below only pays this
        /// null check.
        /// </summary>
        public CompanionComponent CompanionComponent { get { if (m_data != null) { return m_data.CompanionComponent; } AssignReference(); return m_data.CompanionComponent; } }

        /// <summary>
        /// Only the raw string is forwarded here; parsing it into a Guid is done by
        /// CompanionGameData.CompanionGuid.
        /// </summary>
        public string CompanionGuidString { get { return CompanionComponent.CompanionGuidString; } }
        public string ScriptName { get { return CompanionComponent.ScriptName; } }
        public string Prefab { get { return CompanionComponent.Prefab; } }
        public SpeakerGameData Speaker { get { return CompanionComponent.Speaker; } }
        public Guid SpeakerID { get { return CompanionComponent.SpeakerID; } }
        public CompanionTopic[] Topics { get { return CompanionComponent.Topics; } }
        public CompanionTopicReaction[] TopicReactions { get { return CompanionComponent.TopicReactions; } }
        public ThresholdInfo[] PlayerRelationship { get { return CompanionComponent.PlayerRelationship; } }
        public CompanionThresholdInfo[] CompanionRelationships { get { return CompanionComponent.CompanionRelationships; } }
        public List<CharacterProgressionTableGameData> ProgressionTables { get { return CompanionComponent.ProgressionTables; } }
        public bool IsSidekick { get { return CompanionComponent.IsSidekick; } }
    }
}
