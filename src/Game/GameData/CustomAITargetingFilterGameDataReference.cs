/*
 * Lazily resolves a serialized GUID into a CustomAITargetingFilterGameData and forwards its
 * display strings and AutoTargetingType. Data and the component property share the cached m_data,
 * which AssignReference fills. Every pass-through reads through the component property. Unlike the
 * data object, this class has no name, tooltip or icon members.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class CustomAITargetingFilterGameDataReference : GameDataReference
    {
        private CustomAITargetingFilterGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new CustomAITargetingFilterGameData Data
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
        /// Re-resolves each time it is called. A failed lookup, or an object of the wrong type,
        /// stores the shared Empty filter. During play the ID is also cleared to Guid.Empty, while
        /// in the editor it keeps the value that failed.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CustomAITargetingFilterGameData;

            if (m_data == null)
            {
                m_data = CustomAITargetingFilterGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// The second return relies on AssignReference having stored an object, at worst the Empty
        /// filter.
        /// </summary>
        public CustomAITargetingFilterComponent CustomAITargetingFilterComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.CustomAITargetingFilterComponent;

                AssignReference();
                return m_data.CustomAITargetingFilterComponent;
            }
        }
        public int DisplayString
        {
            get { return CustomAITargetingFilterComponent.DisplayString; }
        }
        public string GetDisplayString()
        {
            return CustomAITargetingFilterComponent.GetDisplayString();
        }
        public string GetDisplayString(Gender gender)
        {
            return CustomAITargetingFilterComponent.GetDisplayString(gender);
        }
        public int DisplayStringOld
        {
            get { return CustomAITargetingFilterComponent.DisplayStringOld; }
        }
        public string GetDisplayStringOld()
        {
            return CustomAITargetingFilterComponent.GetDisplayStringOld();
        }
        public string GetDisplayStringOld(Gender gender)
        {
            return CustomAITargetingFilterComponent.GetDisplayStringOld(gender);
        }
        public AutoTargetingType TargetingFilter
        {
            get { return CustomAITargetingFilterComponent.TargetingFilter; }
        }
        /// <summary>
        /// One array shared by all GetDataTypes calls, built from the filter's DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CustomAITargetingFilterGameData.DataTypeID) };
    }
}
