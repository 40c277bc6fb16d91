/*
 * A serializable reference that holds a recovery time ID and resolves it to RecoveryTimeGameData
 * on first access, caching the result. Reading Data or RecoveryTimeComponent triggers the lookup,
 * and the display name and Duration accessors forward through the resolved component.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class RecoveryTimeGameDataReference : GameDataReference
    {
        #region Backing Field

        RecoveryTimeGameData m_data;

        #endregion
        #region Static Fields

        /// <summary>
        /// The single data type this reference accepts.
        /// </summary>
        static Guid[] s_dataTypeIDs = { new Guid(RecoveryTimeGameData.DataTypeID) };

        #endregion

        #region Overrides

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        #endregion

        public RecoveryTimeGameData Data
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

            // An unknown ID, or an object of another type, resolves to RecoveryTimeGameData.Empty.
            // During play the ID is also cleared to Guid.Empty, while outside play mode it is
            // kept. Because m_data is then non-null, the lookup is not retried.
            m_data = ResourceManager.GetGameDataObject(ID) as RecoveryTimeGameData;
            if (m_data == null)
            {
                m_data = RecoveryTimeGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public RecoveryTimeComponent RecoveryTimeComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.RecoveryTimeComponent;

                AssignReference();
                return m_data.RecoveryTimeComponent;
            }
        }

        public int DisplayName { get { return RecoveryTimeComponent.DisplayName; } }
        public string GetDisplayName() { return RecoveryTimeComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return RecoveryTimeComponent.GetDisplayName(gender); }

        public float Duration { get { return RecoveryTimeComponent.Duration; } }
    }
}
