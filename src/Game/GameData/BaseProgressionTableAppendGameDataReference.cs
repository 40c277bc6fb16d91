/*
 * Serializable ID reference to an append table, resolved lazily into m_data the first time Data or
 * the component is read. IDs that do not resolve to an append table fall back to
 * BaseProgressionTableAppendGameData.Empty. In play mode such an ID is also cleared. The member
 * properties forward to the resolved component.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class BaseProgressionTableAppendGameDataReference : GameDataReference
    {
        #region Unity Inspector Data

        private static Guid[] s_dataTypeIDs = new[] { new Guid(BaseProgressionTableAppendGameData.DataTypeID) };

        #endregion

        #region Non-Serialized Data

        private BaseProgressionTableAppendGameData m_data;

        #endregion

        #region Getters/Setters

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public BaseProgressionTableAppendGameData Data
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
        /// Lets a reference be passed where the data object is expected. It resolves through Data,
        /// so the reference itself must not be null.
        /// </summary>
        public static implicit operator BaseProgressionTableAppendGameData(BaseProgressionTableAppendGameDataReference reference)
        {
            return reference.Data;
        }

        #endregion

        public override void AssignReference()
        {
            base.AssignReference();
            // The "as" cast sends both an unknown ID and an object of another type to the Empty
            // fallback. The ID is cleared only while the application is playing, so the stored ID
            // is kept outside play mode.
            m_data = ResourceManager.GetGameDataObject(ID) as BaseProgressionTableAppendGameData;
            if (m_data == null)
            {
                m_data = BaseProgressionTableAppendGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        #region Reference Member Properties

        /// <summary>
        /// Resolves on first read. Afterwards m_data holds either the real table or Empty, so it is
        /// never null here.
        /// </summary>
        public BaseProgressionTableAppendComponent BaseProgressionTableAppendComponent {
            get
            {
                if (m_data != null)
                    return m_data.BaseProgressionTableAppendComponent;
                AssignReference();
                return m_data.BaseProgressionTableAppendComponent;
            }
        }

        public BaseProgressionTableGameData BaseTable { get { return BaseProgressionTableAppendComponent.BaseTable; } }
        public System.Guid BaseTableID { get { return BaseProgressionTableAppendComponent.BaseTableID; } }

        public UnlockableAbility[] AbilityUnlocks { get { return BaseProgressionTableAppendComponent.AbilityUnlocks; } }

        #endregion
    }
}
