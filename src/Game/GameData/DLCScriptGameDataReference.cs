/*
 * Lazily resolves a serialized GUID into a DLCScriptGameData and forwards its DLCScriptData
 * component and four script sets. Every member reaches the record through m_data, which
 * AssignReference fills on first use.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class DLCScriptGameDataReference : GameDataReference
    {
        private DLCScriptGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new DLCScriptGameData Data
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
        /// A missing or wrong-typed object becomes DLCScriptGameData.Empty. ID is also cleared to
        /// Guid.Empty, but only at play time.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as DLCScriptGameData;

            if (m_data == null)
            {
                m_data = DLCScriptGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Works like Data, cached or resolved, but returns the component. The four
        /// expression-bodied set properties read through here.
        /// </summary>
        public DLCScriptData DLCScriptData
        {
            get
            {
                if (m_data != null)
                    return m_data.DLCScriptData;

                AssignReference();
                return m_data.DLCScriptData;
            }
        }
        public DLCScriptSet LAX1ScriptSet => DLCScriptData.LAX1ScriptSet;
        public DLCScriptSet LAX2ScriptSet => DLCScriptData.LAX2ScriptSet;
        public DLCScriptSet LAX3ScriptSet => DLCScriptData.LAX3ScriptSet;
        public DLCScriptSet LAX4ScriptSet => DLCScriptData.LAX4ScriptSet;
        /// <summary>
        /// Single shared array built from DLCScriptGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(DLCScriptGameData.DataTypeID) };
    }
}
