/*
 * Serializable handle that resolves a stored ID to an AttackLowestDefenseAbilityGameData on first
 * use and caches it. Data, the implicit conversion and each component getter call AssignReference
 * while nothing is cached. AssignReference looks the ID up and falls back to the shared Empty
 * instance when nothing of this type comes back. The two defense-type properties read through
 * whichever object was resolved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AttackLowestDefenseAbilityGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until AssignReference runs; after that it holds the found object or Empty, so later
        /// reads skip the lookup.
        /// </summary>
        AttackLowestDefenseAbilityGameData m_data = null;

        public AttackLowestDefenseAbilityGameDataReference() : base() { }

        public override System.Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public AttackLowestDefenseAbilityGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();

                return m_data;
            }
        }

        public static implicit operator AttackLowestDefenseAbilityGameData(AttackLowestDefenseAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as cast gives null both when nothing is found and when the found object has
            // another type, so both cases take the fallback below.
            m_data = ResourceManager.GetGameDataObject(ID) as AttackLowestDefenseAbilityGameData;
            if (m_data == null)
            {
                m_data = AttackLowestDefenseAbilityGameData.Empty;

                // Clearing the ID happens only at run time, so the editor keeps an unresolved ID.
                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Each getter resolves first when needed, so it never reads through a null m_data.
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) return m_data.GenericAbilityComponent; else { AssignReference(); return m_data.GenericAbilityComponent; } } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) return m_data.ProgressionUnlockableComponent; else { AssignReference(); return m_data.ProgressionUnlockableComponent; } } }
        public AttackLowestDefenseAbilityComponent AttackLowestDefenseAbilityComponent { get { if (m_data != null) return m_data.AttackLowestDefenseAbilityComponent; else { AssignReference(); return m_data.AttackLowestDefenseAbilityComponent; } } }

        /// <summary>
        /// The current defence type before using this attack
        /// </summary>
        public DefenseType OriginalDefenseType { get { return AttackLowestDefenseAbilityComponent.OriginalDefenseType; } }

        /// <summary>
        /// The new defence type after this attack
        /// </summary>
        public DefenseType ChangeToDefenseType { get { return AttackLowestDefenseAbilityComponent.ChangeToDefenseType; } }

        /// <summary>
        /// List of <see cref="GameDataReference.DataTypes"/> for all objects of type <see cref="AttackLowestDefenseAbilityGameData"/>
        /// </summary>
        static System.Guid[] s_dataTypeIDs = new System.Guid[] {
            new System.Guid("cdb8ef71-2b3a-4734-9f09-6356ead2cee6"),
        };
    }
}
