/*
 * Serializable pointer to a subclass record, held by its Guid ID and resolved lazily through
 * ResourceManager into the cached m_data. Data, the implicit conversion and the generated
 * CharacterSubClassComponent accessor all trigger AssignReference when nothing is cached yet. A
 * lookup that fails or returns another type yields CharacterSubClassGameData.Empty instead of
 * null. GetDataTypes reports three accepted data type ids rather than one.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class CharacterSubClassGameDataReference : GameDataReference
    {
        /// <summary>
        /// Cached target. It is null until resolved, and never null afterwards, because a failed
        /// lookup stores the Empty placeholder.
        /// </summary>
        private CharacterSubClassGameData m_data;

        /// <summary>
        /// Ids reported by GetDataTypes. The first is the subclass's own DataTypeID and the other
        /// two are accepted as they stand.
        /// </summary>
        private static Guid[] s_dataTypeIDs = {
            new Guid(CharacterSubClassGameData.DataTypeID),
            new Guid("503ac556-334d-4a06-abae-aea9556fd302"),
            new Guid("2c30b6bb-e1e0-4e54-a795-dacc32551731"),
        };

        public CharacterSubClassGameDataReference()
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

        /// <summary>
        /// Resolves on first read only. Once m_data holds anything, including Empty, later changes
        /// to ID are not picked up until AssignReference is called again.
        /// </summary>
        public CharacterSubClassGameData Data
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

        /// <summary>
        /// Lets a reference be passed wherever a CharacterSubClassGameData is expected; converting
        /// a null reference throws a NullReferenceException.
        /// </summary>
        public static implicit operator CharacterSubClassGameData(CharacterSubClassGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast makes a record of an unrelated type count as not found.
            m_data = ResourceManager.GetGameDataObject(ID) as CharacterSubClassGameData;
            if (m_data == null)
            {
                m_data = CharacterSubClassGameData.Empty;
                // During play a failed lookup also clears ID, so the reference no longer carries
                // the unresolved id. In the editor the id is kept.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public CharacterSubClassComponent CharacterSubClassComponent { get { if (m_data != null) { return m_data.CharacterSubClassComponent; } else { AssignReference(); return m_data.CharacterSubClassComponent; } } }
        /// <summary>
        /// These accessors go through the CharacterSubClassComponent property above, which resolves
        /// the reference if needed and then reads the cached record's component.
        /// </summary>
        public int DisplayName { get { return CharacterSubClassComponent.DisplayName; } }
        public string GetDisplayName() { return CharacterSubClassComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return CharacterSubClassComponent.GetDisplayName(gender); }
        public int SummaryText { get { return CharacterSubClassComponent.SummaryText; } }
        public string GetSummaryText() { return CharacterSubClassComponent.GetSummaryText(); }
        public string GetSummaryText(Gender gender) { return CharacterSubClassComponent.GetSummaryText(gender); }
        public int DescriptionText { get { return CharacterSubClassComponent.DescriptionText; } }
        public string GetDescriptionText() { return CharacterSubClassComponent.GetDescriptionText(); }
        public string GetDescriptionText(Gender gender) { return CharacterSubClassComponent.GetDescriptionText(gender); }
        public int DescriptionTextTactical { get { return CharacterSubClassComponent.DescriptionTextTactical; } }
        public string GetDescriptionTextTactical() { return CharacterSubClassComponent.GetDescriptionTextTactical(); }
        public string GetDescriptionTextTactical(Gender gender) { return CharacterSubClassComponent.GetDescriptionTextTactical(gender); }
        public CharacterClassGameData ForClass { get { return CharacterSubClassComponent.ForClass; } }
        public Guid ForClassID { get { return CharacterSubClassComponent.ForClassID; } }
        public bool HideInCharacterCreation { get { return CharacterSubClassComponent.HideInCharacterCreation; } }
        public int BonusFirstLevelProficiencies { get { return CharacterSubClassComponent.BonusFirstLevelProficiencies; } }
        public int MaximumProficiencies { get { return CharacterSubClassComponent.MaximumProficiencies; } }
        public List<CharacterSubClassGameData> IncompatibleWith { get { return CharacterSubClassComponent.IncompatibleWith; } }
        //
        // END: GENERATED Component Accessor Properties
        //******
    }
}
