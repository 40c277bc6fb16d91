/*
 * Serializable link from other data to a background, stored as an ID and resolved on first use.
 * Data and BackgroundComponent both call AssignReference when nothing is cached yet, and the
 * result is kept in m_data. An ID that does not resolve to a background maps to
 * BackgroundGameData.Empty. The remaining members forward to the resolved component.
 */
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class BackgroundGameDataReference : GameDataReference
    {
        #region Unity Inspector Data

        /// <summary>
        /// Accepted data type IDs. GetDataTypes hands this same array instance to every caller.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new[] { new Guid(BackgroundGameData.DataTypeID) };
        
        #endregion

        #region Non-Serialized Data

        /// <summary>
        /// Cache of the resolved object. It is not serialized, so it is filled again after loading.
        /// </summary>
        private BackgroundGameData m_data;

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

        public BackgroundGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;
                AssignReference();
                return m_data;
            }
        }
        
        #endregion


        /// <summary>
        /// The lookup result is cast with "as", so a missing object and an object of another type
        /// both end up as Empty. In play mode the ID is also cleared to Guid.Empty. Because Empty
        /// is non-null, later reads hit the cache and never repeat the lookup.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as BackgroundGameData;
            if (m_data == null)
            {
                m_data = BackgroundGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        #region Reference Member Properties

        /// <summary>
        /// After AssignReference, m_data is always non-null through the Empty fallback, so the
        /// second return cannot see a null m_data.
        /// </summary>
        public BackgroundComponent BackgroundComponent {
            get
            {
                if (m_data != null)
                    return m_data.BackgroundComponent;
                AssignReference();
                return m_data.BackgroundComponent;
            }
        }

        #region Name

        public int DisplayName { get { return BackgroundComponent.DisplayName; } }
        public string GetDisplayName() { return BackgroundComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return BackgroundComponent.GetDisplayName(gender); }

        #endregion

        #region Summary

        public int SummaryText { get { return BackgroundComponent.SummaryText; } }
        public string GetSummaryText() { return BackgroundComponent.GetSummaryText(); }
        public string GetSummaryText(Gender gender) { return BackgroundComponent.GetSummaryText(gender); }

        #endregion

        #region Description

        public int DescriptionText { get { return BackgroundComponent.DescriptionText; } }
        public string GetDescriptionText() { return BackgroundComponent.GetDescriptionText(); }
        public string GetDescriptionText(Gender gender) { return BackgroundComponent.GetDescriptionText(gender); }

        #endregion

        #region Icon

        public string Icon { get { return BackgroundComponent.Icon; } }

        #endregion

        public SkillValue[] SkillsList { get { return BackgroundComponent.SkillsList; } }

        #endregion
    }
}
