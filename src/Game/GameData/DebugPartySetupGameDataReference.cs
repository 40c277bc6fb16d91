/*
 * Lazily resolves a serialized GUID into a DebugPartySetupGameData and forwards its party level,
 * player, party members and exec scripts. Data and the component property share m_data, which
 * AssignReference fills on first use. The four pass-throughs read through the component property.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class DebugPartySetupGameDataReference : GameDataReference
    {
        private DebugPartySetupGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new DebugPartySetupGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// A lookup that finds nothing, or finds an object of another type, stores
        /// DebugPartySetupGameData.Empty. At play time the ID is also cleared to Guid.Empty, so the
        /// reference no longer carries the failed GUID.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as DebugPartySetupGameData;

            if (m_data == null)
            {
                m_data = DebugPartySetupGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public DebugPartySetupComponent DebugPartySetupComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.DebugPartySetupComponent;

                AssignReference();
                return m_data.DebugPartySetupComponent;
            }
        }
        public int PartyLevel
        {
            get { return DebugPartySetupComponent.PartyLevel; }
        }
        public ExecScriptReferenceStructure[] ExecScripts
        {
            get { return DebugPartySetupComponent.ExecScripts; }
        }
        public string Player
        {
            get { return DebugPartySetupComponent.Player; }
        }
        public CharacterFilenameReference[] PartyMembers
        {
            get { return DebugPartySetupComponent.PartyMembers; }
        }
        /// <summary>
        /// Shared one-element array built from DebugPartySetupGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(DebugPartySetupGameData.DataTypeID) };
    }
}
