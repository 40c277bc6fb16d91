/*
 * Serializable GUID reference to a MastersCallAttackGameData, resolved lazily and cached in
 * m_data, with MastersCallAttackGameData.Empty as the fallback. Besides this type's own component,
 * it exposes the attack base and teleport components that the data object inherits. Each of these
 * triggers resolution on first use. An implicit conversion lets the reference be used wherever the
 * data object itself is expected.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class MastersCallAttackGameDataReference : GameDataReference
    {
        static Guid[] s_dataTypeIDs = { new Guid(MastersCallAttackGameData.DataTypeID) };

        private MastersCallAttackGameData m_data;
        /// <summary>
        /// Converts by reading Data, so the conversion itself performs the lookup and yields the
        /// Empty instance rather than null when the ID does not resolve.
        /// </summary>
        public static implicit operator MastersCallAttackGameData(MastersCallAttackGameDataReference reference)
        {
            return reference.Data;
        }

        public MastersCallAttackGameDataReference() { }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public MastersCallAttackGameData Data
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
            // Lookup falls back to the empty instance both for unknown IDs and for IDs of other
            // data types.
            m_data = ResourceManager.GetGameDataObject(ID) as MastersCallAttackGameData;
            if (m_data == null)
            {
                m_data = MastersCallAttackGameData.Empty;

                if (Application.isPlaying)
                {
                    // The ID is cleared only while the application is playing.
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Inherited components resolve through the same cached data object as this type's own
        /// component.
        /// </summary>
        public AttackBaseComponent AttackBaseComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackBaseComponent;
                }
                AssignReference();
                return m_data.AttackBaseComponent;
            }
        }

        public MastersCallAttackComponent MastersCallAttackComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.MastersCallAttackComponent;
                }
                AssignReference();
                return m_data.MastersCallAttackComponent;
            }
        }

        public TeleportAttackComponent TeleportAttackComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.TeleportAttackComponent;
                }
                AssignReference();
                return m_data.TeleportAttackComponent;
            }
        }
    }
}
