/*
 * Serializable GUID handle that lazily resolves to a CompanionManagerGameData and forwards its
 * relationship and conversation settings. It converts implicitly to the data object, and every
 * forwarder goes through CompanionManagerComponent, which resolves the handle on first use.
 */
using System;
using UnityEngine;

namespace Game.GameData
{
    [System.Serializable]
    public class CompanionManagerGameDataReference : Onyx.GameDataReference
    {
        /// <summary>
        /// Same GUID as CompanionManagerGameData.DataTypeID, returned as the only accepted data
        /// type.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("ab2ef7ac-3b7f-4673-809d-2cc6f08d9e33") };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        private CompanionManagerGameData m_data;
        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public CompanionManagerGameData Data
        {
            get
            {
                if (m_data != null) { return m_data; }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reads Data, so converting resolves the handle; a null reference throws
        /// NullReferenceException here.
        /// </summary>
        public static implicit operator CompanionManagerGameData(CompanionManagerGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// A lookup that fails or returns another type leaves the shared Empty object in m_data,
        /// and in play mode also clears the ID to Guid.Empty.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CompanionManagerGameData;

            if (m_data == null)
            {
                m_data = CompanionManagerGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Resolves on first use and afterwards reads the cached object, so each forwarder below
        /// costs one null check.
        /// </summary>
        public CompanionManagerComponent CompanionManagerComponent { get { if (m_data != null) { return m_data.CompanionManagerComponent; } AssignReference(); return m_data.CompanionManagerComponent; } }

        public int RelationshipScale { get { return CompanionManagerComponent.RelationshipScale; } }
        public CompanionRelationshipThreshold[] RelationshipThresholds { get { return CompanionManagerComponent.RelationshipThresholds; } }
        public float ConversationDelay { get { return CompanionManagerComponent.ConversationDelay; } }
        public int MaxRelationshipHistoryNodes { get { return CompanionManagerComponent.MaxRelationshipHistoryNodes; } }
        public int MinorRelationshipIconThreshold { get { return CompanionManagerComponent.MinorRelationshipIconThreshold; } }
        public int MajorRelationshipIconThreshold { get { return CompanionManagerComponent.MajorRelationshipIconThreshold; } }
    }
}
