/*
 * Serializable GUID reference to a MagicSchoolGameData that resolves lazily and forwards the
 * school's component, display name and grimoire path. Lookups go through AssignReference, which
 * caches the result in m_data. When the ID does not resolve to a magic school, it caches the
 * shared Empty instance instead, so the accessors never see a null data object.
 */
using System;
using Game.UI;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class MagicSchoolGameDataReference : GameDataReference
    {
        private MagicSchoolGameData m_data;

        static Guid[] s_dataTypeIDs = { new Guid(MagicSchoolGameData.DataTypeID) };

        public MagicSchoolGameDataReference() { }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public MagicSchoolGameData Data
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
            // Objects of another data type fail the as cast and are treated the same as a missing
            // ID.
            m_data = ResourceManager.GetGameDataObject(ID) as MagicSchoolGameData;
            if (m_data == null)
            {
                m_data = MagicSchoolGameData.Empty;

                if (Application.isPlaying)
                {
                    // The ID is cleared only at play time; editor sessions keep the unresolved
                    // GUID.
                    ID = Guid.Empty;
                }
            }
        }

        public MagicSchoolComponent MagicSchoolComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.MagicSchoolComponent;
                }
                AssignReference();
                return m_data.MagicSchoolComponent;
            }
        }

        public int DisplayName { get { return this.MagicSchoolComponent.DisplayName; } }
        public string GrimoireNugget { get { return this.MagicSchoolComponent.GrimoireNugget; } }

        /// <summary>
        /// Each call reads through MagicSchoolComponent, so the first call resolves the reference
        /// if nothing has done so yet.
        /// </summary>
        public string GetDisplayName()
        {
            return this.MagicSchoolComponent.GetDisplayName();
        }

        public string GetDisplayName(Gender gender)
        {
            return this.MagicSchoolComponent.GetDisplayName(gender);
        }
    }
}
