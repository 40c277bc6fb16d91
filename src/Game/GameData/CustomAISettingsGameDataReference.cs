/*
 * Resolves a serialized GUID into a CustomAISettingsGameData on first access and forwards its
 * default conditional and that conditional's ID. Data, the component property and the two
 * pass-throughs all go through the cached m_data, which AssignReference fills.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class CustomAISettingsGameDataReference : GameDataReference
    {
        private CustomAISettingsGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new CustomAISettingsGameData Data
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
        /// A missing ID, or an object of another type, leaves the shared Empty settings in m_data.
        /// The ID itself is also cleared to Guid.Empty, but only while the game is playing.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CustomAISettingsGameData;

            if (m_data == null)
            {
                m_data = CustomAISettingsGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public CustomAISettingsComponent CustomAISettingsComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.CustomAISettingsComponent;

                AssignReference();
                return m_data.CustomAISettingsComponent;
            }
        }
        public CustomAIConditionalScriptSetGameData DefaultConditional
        {
            get { return CustomAISettingsComponent.DefaultConditional; }
        }

        public Guid DefaultConditionalID
        {
            get { return CustomAISettingsComponent.DefaultConditionalID; }
        }
        /// <summary>
        /// One shared array naming the settings data type, returned on each GetDataTypes call.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CustomAISettingsGameData.DataTypeID) };
    }
}
