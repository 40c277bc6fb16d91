/*
 * Serializable ID reference to a progression table, resolved lazily into m_data by
 * AssignReference. An ID that does not resolve to a BaseProgressionTableGameData maps to
 * BaseProgressionTableGameData.Empty, and in play mode the ID is also cleared. The member
 * properties forward to the resolved table's component, so they work even for an unresolved
 * reference.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class BaseProgressionTableGameDataReference : GameDataReference
    {
        #region Unity Inspector Data

        /// <summary>
        /// Three data type IDs are accepted here, the first being the table's own. Resolution still
        /// casts to BaseProgressionTableGameData, so an object that is not of that class falls back
        /// to Empty.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new[] { new Guid(BaseProgressionTableGameData.DataTypeID), new Guid("641e50f5-6e18-4a0a-ac34-217b1ae7474d"), new Guid("42f11248-4c19-4bb9-a7a9-2ee3ab57f09e") };

        #endregion

        #region Non-Serialized Data

        private BaseProgressionTableGameData m_data;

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

        public BaseProgressionTableGameData Data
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
        /// Resolves through Data, so the reference passed in must not be null.
        /// </summary>
        public static implicit operator BaseProgressionTableGameData(BaseProgressionTableGameDataReference reference)
        {
            return reference.Data;
        }

        #endregion

        public override void AssignReference()
        {
            base.AssignReference();
            // The cached Empty fallback keeps m_data non-null, so a failed ID is looked up only
            // once per reference.
            m_data = ResourceManager.GetGameDataObject(ID) as BaseProgressionTableGameData;
            if (m_data == null)
            {
                m_data = BaseProgressionTableGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        #region Reference Member Properties

        /// <summary>
        /// Triggers resolution on first read. Because of the Empty fallback, m_data is non-null on
        /// the second return path.
        /// </summary>
        public BaseProgressionTableComponent BaseProgressionTableComponent {
            get
            {
                if (m_data != null)
                    return m_data.BaseProgressionTableComponent;
                AssignReference();
                return m_data.BaseProgressionTableComponent;
            }
        }

        public UnlockableAbility[] AbilityUnlocks { get { return BaseProgressionTableComponent.AbilityUnlocks; } }

        public AIDecisionTreeCollectionItem[] DefaultDecisionTrees { get { return BaseProgressionTableComponent.DefaultDecisionTrees; } }
        public AIDecisionTreeSelectionType DecisionTreeSelectionType { get { return BaseProgressionTableComponent.DecisionTreeSelectionType; } }
        public CustomAIDefinitionGameData DefaultCustomAI { get { return BaseProgressionTableComponent.DefaultCustomAI; } }
        public Guid DefaultCustomAIID { get { return BaseProgressionTableComponent.DefaultCustomAIID; } }
        public CustomAIDefinitionGameData DefaultCustomAI2 { get { return BaseProgressionTableComponent.DefaultCustomAI2; } }
        public Guid DefaultCustomAI2ID { get { return BaseProgressionTableComponent.DefaultCustomAI2ID; } }

        #endregion
    }
}
