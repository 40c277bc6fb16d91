/*
 * Serializable pointer to a chatter settings record, kept as a Guid ID and resolved lazily through
 * ResourceManager into m_data. Data and both component accessors call AssignReference when nothing
 * is cached. A failed lookup yields ChatterEventsGameData.Empty, and during play it also clears
 * ID.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class ChatterEventsGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until resolved, and afterwards never null, because a failed lookup stores Empty.
        /// </summary>
        private ChatterEventsGameData m_data;

        /// <summary>
        /// Only the chatter record's own DataTypeID is accepted.
        /// </summary>
        private static Guid[] s_dataTypeIDs = {
            new Guid(ChatterEventsGameData.DataTypeID),
        };

        public ChatterEventsGameDataReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public ChatterEventsGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                // Data was cleared before saving, restore and return it.
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast treats a record of another type the same as a missing one.
            m_data = ResourceManager.GetGameDataObject(ID) as ChatterEventsGameData;
            if (m_data == null)
            {
                m_data = ChatterEventsGameData.Empty;
                if (Application.isPlaying)
                {
                    // Clearing ID happens only in play mode; in the editor the id survives a
                    // failed lookup.
                    ID = Guid.Empty;
                }
            }
        }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public ChatterEventComponent ChatterEventComponent { get { if (m_data != null) { return m_data.ChatterEventComponent; } else { AssignReference(); return m_data.ChatterEventComponent; } } }
        /// <summary>
        /// Each component accessor resolves on its own if m_data is still null. The four value
        /// accessors that follow all go through these two properties.
        /// </summary>
        public ChatterCooldownSetsComponent ChatterCooldownSetsComponent { get { if (m_data != null) { return m_data.ChatterCooldownSetsComponent; } else { AssignReference(); return m_data.ChatterCooldownSetsComponent; } } }
        public ChatterEvent[] ChatterEvents { get { return ChatterEventComponent.ChatterEvents; } }
        public int SelectHumorThreshold { get { return ChatterEventComponent.SelectHumorThreshold; } }
        public float IdleTimeThreshold { get { return ChatterEventComponent.IdleTimeThreshold; } }
        public ChatterCooldownSet[] CooldownSets { get { return ChatterCooldownSetsComponent.CooldownSets; } }
        //
        // END: GENERATED Component Accessor Properties
        //******
    }
}
