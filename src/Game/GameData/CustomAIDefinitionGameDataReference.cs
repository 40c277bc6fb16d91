/*
 * Lazily resolves a serialized GUID into a CustomAIDefinitionGameData and mirrors that record's
 * members. Data and the component property both call AssignReference on first use and then reuse
 * m_data. Every other member goes through the component property, so it shares that lookup.
 * GetGameDataObject hands the same typed object to base-class code.
 */
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class CustomAIDefinitionGameDataReference : GameDataReference
    {
        private CustomAIDefinitionGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new CustomAIDefinitionGameData Data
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
        /// Asks ResourceManager for the object by ID and caches it. A missing entry, or one of
        /// another type, becomes CustomAIDefinitionGameData.Empty. At play time the ID is also
        /// cleared to Guid.Empty, while in the editor it is left as entered. Calling this again
        /// re-resolves the reference.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CustomAIDefinitionGameData;

            if (m_data == null)
            {
                m_data = CustomAIDefinitionGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Reads m_data directly once it is cached, and otherwise resolves first. Resolution always
        /// stores an object, at worst Empty, so the second return does not meet a null m_data.
        /// </summary>
        public CustomAIDefinitionComponent CustomAIDefinitionComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.CustomAIDefinitionComponent;

                AssignReference();
                return m_data.CustomAIDefinitionComponent;
            }
        }
        public int DisplayName
        {
            get { return CustomAIDefinitionComponent.DisplayName; }
        }
        public string GetDisplayName()
        {
            return CustomAIDefinitionComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return CustomAIDefinitionComponent.GetDisplayName(gender);
        }
        public int DisplayNameOld
        {
            get { return CustomAIDefinitionComponent.DisplayNameOld; }
        }
        public string GetDisplayNameOld()
        {
            return CustomAIDefinitionComponent.GetDisplayNameOld();
        }
        public string GetDisplayNameOld(Gender gender)
        {
            return CustomAIDefinitionComponent.GetDisplayNameOld(gender);
        }
        public int Description
        {
            get { return CustomAIDefinitionComponent.Description; }
        }
        public string GetDescription()
        {
            return CustomAIDefinitionComponent.GetDescription();
        }
        public string GetDescription(Gender gender)
        {
            return CustomAIDefinitionComponent.GetDescription(gender);
        }
        public List<CharacterClassGameData> SupportedClasses
        {
            get { return CustomAIDefinitionComponent.SupportedClasses; }
        }
        public CustomAIConditionalActionSet[] ConditionalActionSets
        {
            get { return CustomAIDefinitionComponent.ConditionalActionSets; }
        }
        /// <summary>
        /// Built from CustomAIDefinitionGameData.DataTypeID, so it lists only that one data type.
        /// The same array is returned on every GetDataTypes call.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CustomAIDefinitionGameData.DataTypeID) };
    }
}
