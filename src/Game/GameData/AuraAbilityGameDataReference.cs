/*
 * Lazily resolves a serialized ID to an AuraAbilityGameData object and caches it in m_data. A
 * missing or wrong-typed entry falls back to AuraAbilityGameData.Empty, and in play mode ID is
 * also cleared. An implicit conversion lets the reference be used wherever the data object is
 * expected. The component getters and convenience properties all go through the same lazy lookup.
 */
using System;

using UnityEngine;

using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AuraAbilityGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(AuraAbilityGameData.DataTypeID) };

        private AuraAbilityGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public AuraAbilityGameData Data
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
        /// Converts by reading Data, so the conversion can trigger the first lookup. Converting a
        /// null reference throws, because Data is read on it.
        /// </summary>
        public static implicit operator AuraAbilityGameData(AuraAbilityGameDataReference reference) {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // An entry of another type fails the as cast and takes the same fallback as a missing
            // ID.
            m_data = ResourceManager.GetGameDataObject(ID) as AuraAbilityGameData;
            if (m_data == null)
            {
                m_data = AuraAbilityGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// These getters expose the generic ability, aura and progression components. Each one
        /// resolves the reference first if m_data is still null.
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) return m_data.GenericAbilityComponent; AssignReference(); return m_data.GenericAbilityComponent; } }
        public AuraAbilityComponent AuraAbilityComponent { get { if (m_data != null) return m_data.AuraAbilityComponent; AssignReference(); return m_data.AuraAbilityComponent; } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) return m_data.ProgressionUnlockableComponent; AssignReference(); return m_data.ProgressionUnlockableComponent; } }
    
        // Convenience properties below here.
        public float AuraRadius { get { return AuraAbilityComponent.AuraRadius; } }
        public TargetType ValidTargetTypes { get { return AuraAbilityComponent.ValidTargetTypes; } }
        public PrerequisiteData AffectedTargetConditional { get { return AuraAbilityComponent.AffectedTargetConditional; } }
    
    }
}
