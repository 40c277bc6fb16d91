/*
 * Lazily turns a serialized GUID into the supported targeting filters record and forwards its two
 * mapping arrays. The first read of Data or of the component property runs AssignReference, and
 * both reuse m_data afterwards. The array properties read through the component property.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class CustomAISupportedTargetingFiltersForAbilityGameDataReference : GameDataReference
    {
        private CustomAISupportedTargetingFiltersForAbilityGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new CustomAISupportedTargetingFiltersForAbilityGameData Data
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
        /// Looks up the ID with an as cast. No object, or one of another type, gives the shared
        /// Empty record and, at play time, also clears ID to Guid.Empty. m_data is overwritten on
        /// each call.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CustomAISupportedTargetingFiltersForAbilityGameData;

            if (m_data == null)
            {
                m_data = CustomAISupportedTargetingFiltersForAbilityGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Same cached-or-resolve step as Data, but it returns the record's component instead of
        /// the record.
        /// </summary>
        public CustomAISupportedTargetingFiltersForAbilityComponent CustomAISupportedTargetingFiltersForAbilityComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.CustomAISupportedTargetingFiltersForAbilityComponent;

                AssignReference();
                return m_data.CustomAISupportedTargetingFiltersForAbilityComponent;
            }
        }
        public SupportedTargetingFiltersForAttackedForcedTarget[] AttackForcedTargetMappings
        {
            get { return CustomAISupportedTargetingFiltersForAbilityComponent.AttackForcedTargetMappings; }
        }
        public SupportedTargetingFiltersForTargetType[] TargetTypeMappings
        {
            get { return CustomAISupportedTargetingFiltersForAbilityComponent.TargetTypeMappings; }
        }
        /// <summary>
        /// One-element array built from the record's DataTypeID constant.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CustomAISupportedTargetingFiltersForAbilityGameData.DataTypeID) };
    }
}
