/*
 * Resolves a weapon specialization record by ID on first use and forwards its component data, so
 * holders store only an ID. The accepted record type comes from a type GUID written inline rather
 * than from a constant. Data, the three component getters and the implicit conversion all share
 * one lazy lookup, which caches either the found record or WeaponSpecializationGameData.Empty.
 */
using Onyx;
using System;
using UnityEngine;


namespace Game.GameData
{
    [System.Serializable]
    public class WeaponSpecializationGameDataReference : GameDataReference
    {
        /// <summary>
        /// Stays null until the first read; after that it holds a record or Empty and is not looked
        /// up again.
        /// </summary>
        private WeaponSpecializationGameData m_data = null;
        
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        /// <summary>
        /// GetDataTypes hands the same static array to every caller.
        /// </summary>
        private static Guid[] s_dataTypeIDs = 
        { 
            new Guid( "74bc4a6b-bed2-4c43-8b09-e084bf4d6ddf" ),
        };
        public WeaponSpecializationGameData Data
        {
            get {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Lets a reference stand where the record is expected. The conversion reads Data, so it
        /// can trigger the lookup.
        /// </summary>
        public static implicit operator WeaponSpecializationGameData(WeaponSpecializationGameDataReference reference) { return reference.Data; }		
        /// <summary>
        /// A failed lookup, or a record of another type, leaves Empty in place. During play the ID
        /// is also cleared; in the editor it is kept.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as WeaponSpecializationGameData;
            if (m_data == null)
            {
                m_data = WeaponSpecializationGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        
        public GenericAbilityComponent GenericAbilityComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.GenericAbilityComponent;
                }
                AssignReference();
                // Safe after AssignReference, which always leaves m_data set.
                return m_data.GenericAbilityComponent;
            }
        }
        public WeaponSpecializationComponent WeaponSpecializationComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.WeaponSpecializationComponent;
                }
                AssignReference();
                return m_data.WeaponSpecializationComponent;
            }
        }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.ProgressionUnlockableComponent;
                }
                AssignReference();
                return m_data.ProgressionUnlockableComponent;
            }
        }

        
        // GENERATED accessors for component fields
        
        public WeaponSpecializationCatagory SpecializationCategory
        {
            // Goes through the WeaponSpecializationComponent getter, which resolves the record
            // first. When the ID does not resolve, the value is read from the Empty record.
            get
            {
                return WeaponSpecializationComponent.SpecializationCategory;
            }
        }
        public float BonusDamageMult
        {
            // Also forwarded through the component getter, so it shares the same lookup and Empty
            // fallback.
            get
            {
                return WeaponSpecializationComponent.BonusDamageMult;
            }
        }

        
    }

}
