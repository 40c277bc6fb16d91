/*
 * Resolves a serialized GUID into a LootListGameData and forwards its loot settings. Data and
 * LootListComponent resolve on first access through AssignReference and cache the result in
 * m_data. When the ID does not resolve to a loot list, they fall back to LootListGameData.Empty,
 * so neither returns null.
 */
using System;
using OEIFormats.FlowCharts;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class LootListGameDataReference : GameDataReference
    {
        private LootListGameData m_data;

        /// <summary>
        /// The single data type this reference accepts, built once from
        /// LootListGameData.DataTypeID.
        /// </summary>
        static Guid[] s_dataTypeIDs = { new Guid(LootListGameData.DataTypeID) };

        public LootListGameDataReference() { }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public LootListGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as cast turns both a missing object and an object of another type into null,
            // which triggers the fallback.
            m_data = ResourceManager.GetGameDataObject(ID) as LootListGameData;
            if (m_data == null)
            {
                m_data = LootListGameData.Empty;

                if (Application.isPlaying)
                {
                    // During play, an unresolved reference also clears its ID to Guid.Empty; in
                    // edit mode the ID is kept.
                    ID = Guid.Empty;
                }
            }
        }

        public LootListComponent LootListComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.LootListComponent;
                }

                this.AssignReference();
                return m_data.LootListComponent;
            }
        }

        public ConditionalExpression Conditional { get { return this.LootListComponent.Conditional; } }
        public float OutputChance { get { return this.LootListComponent.OutputChance; } }
        public LootListOutputMode OutputMode { get { return this.LootListComponent.OutputMode; } }
        public LootItem[] Items { get { return this.LootListComponent.Items; } }
    }
}
