/*
 * Lazily resolves a serialized ID to a BackStabAbilityGameData object and caches it in m_data. A
 * missing or wrong-typed entry falls back to BackStabAbilityGameData.Empty, and in play mode ID is
 * cleared. An implicit conversion returns Data, and the component getters and ValidRange all go
 * through the same first-read lookup.
 */
using System;

using UnityEngine;

using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class BackStabAbilityGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(BackStabAbilityGameData.DataTypeID) };

        private BackStabAbilityGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public BackStabAbilityGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reading Data here can trigger the lookup. A null reference throws when it is converted.
        /// </summary>
        public static implicit operator BackStabAbilityGameData(BackStabAbilityGameDataReference reference) {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast treats an object of the wrong type the same as an absent one, so both
            // lead to the Empty fallback.
            m_data = ResourceManager.GetGameDataObject(ID) as BackStabAbilityGameData;
            if (m_data == null)
            {
                m_data = BackStabAbilityGameData.Empty;
                // ID is cleared only while playing. Outside play mode the stored ID is kept even
                // though Empty is in use.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Each component getter resolves the reference on first read and then reads the component
        /// from the cached object.
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) return m_data.GenericAbilityComponent; AssignReference(); return m_data.GenericAbilityComponent; } }
        public BackStabAbilityComponent BackStabAbilityComponent { get { if (m_data != null) return m_data.BackStabAbilityComponent; AssignReference(); return m_data.BackStabAbilityComponent; } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) return m_data.ProgressionUnlockableComponent; AssignReference(); return m_data.ProgressionUnlockableComponent; } }
    
        // Convenience properties below here.
        public float ValidRange { get { return BackStabAbilityComponent.ValidRange; } }
    
    }
}
