/*
 * Serializable GUID reference to a MetaTeamGameData, resolved lazily through AssignReference and
 * cached in m_data. When the ID does not name a meta team, the shared MetaTeamGameData.Empty is
 * used, and during play the ID is also cleared. TeamList reads through MetaTeamComponent, so the
 * first read triggers resolution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class MetaTeamGameDataReference : GameDataReference
    {
        private MetaTeamGameData m_data;

        static Guid[] s_dataTypeIDs = { new Guid(MetaTeamGameData.DataTypeID) };

        public MetaTeamGameDataReference() { }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public MetaTeamGameData Data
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
            // The as cast treats a wrong-type object the same as a missing one.
            m_data = ResourceManager.GetGameDataObject(ID) as MetaTeamGameData;
            if (m_data == null)
            {
                m_data = MetaTeamGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public MetaTeamComponent MetaTeamComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.MetaTeamComponent;
                }
                AssignReference();
                // After AssignReference, m_data holds either the resolved object or Empty, so this
                // dereference always has a target.
                return m_data.MetaTeamComponent;
            }
        }

        public List<TeamGameData> TeamList { get { return this.MetaTeamComponent.TeamList; } }
    }
}
