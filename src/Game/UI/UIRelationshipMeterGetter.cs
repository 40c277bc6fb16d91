/*
 * Base for relationship meters: derived classes supply positive and negative levels, a detail
 * title and a history. This class colours two rows of pip sprites from those levels. Besides
 * listening to the parent character selector, it is itself a mutable selector of PartyMemberData.
 * A new value, a parent selection change or enabling each reloads the pips. Hover text goes to the
 * reputation description box when one exists.
 */
using System.Collections.Generic;

using Game.GameData;

using UnityEngine;
using Onyx;

namespace Game.UI
{
    public abstract class UIRelationshipMeterGetter : UIParentSelectorListener<CharacterStats>, ISelectAnObjectMutable<PartyMemberData>
    {
        [SerializeField] private UISprite[] m_positivePips;
        [SerializeField] private UISprite[] m_negativePips;

        /// <summary>
        /// Fixed colours for filled positive pips, filled negative pips and unfilled pips.
        /// </summary>
        public static readonly Color PositiveColor = ColorUtilities.FromHexBGR24(0x28E6CF);
        public static readonly Color NegativeColor = ColorUtilities.FromHexBGR24(0xFF410F);
        public static readonly Color EmptyColor = ColorUtilities.FromHexBGR24(0x7A6B56);

        private PartyMemberData m_selectedCompanionGameData;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        public PartyMemberData SelectedObject
        {
            get
            {
                return m_selectedCompanionGameData;
            }
            set
            {
                // Assigning the same reference does nothing, so no event fires and the pips are
                // not reloaded.
                if (!object.ReferenceEquals(m_selectedCompanionGameData, value))
                {
                    m_selectedCompanionGameData = value;
                    OnSelectedObjectChanged.Trigger();
                    ReloadRelationship();
                }
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }

        protected abstract int GetPositiveLevel();
        protected abstract int GetNegativeLevel();
        protected abstract string GetDetailString();
        protected abstract List<RelationshipHistoryNode> GetRelationshipHistory();

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            FindParent();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            ReloadRelationship();
        }

        private void ReloadRelationship()
        {
            // The first level pips in a row get the fill colour and the rest the empty colour,
            // e.g. level 2 with five pips colours indices 0 and 1; a level above the pip count
            // fills the whole row.
            int positiveLevel = GetPositiveLevel();
            for (int i = 0; i < m_positivePips.Length; ++i)
            {
                m_positivePips[i].color = i < positiveLevel ? PositiveColor : EmptyColor;
            }

            int negativeLevel = GetNegativeLevel();
            for (int i = 0; i < m_negativePips.Length; ++i)
            {
                m_negativePips[i].color = i < negativeLevel ? NegativeColor : EmptyColor;
            }
        }

        private void OnHover(bool state)
        {
            if (UICharacterSheetReputationDescriptionBox.Instance != null)
            {
                // The body is left empty; the derived class's detail string becomes the title.
                string title = GetDetailString();
                string body = string.Empty;
                UICharacterSheetReputationDescriptionBox.Instance.Set(title, body);
                UICharacterSheetReputationDescriptionBox.Instance.SetHistory(GetRelationshipHistory());
            }
        }

        private void NotifyParentCharacterStatsChanged(CharacterStats selection)
        {
            ReloadRelationship();
        }

        private void NotifyParentCompanionDataChanged(GameData.CompanionGameData selection)
        {
            ReloadRelationship();
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            // Raises this component's own change event on a parent change as well, even though the
            // companion data itself is unchanged.
            OnSelectedObjectChanged.Trigger();
            ReloadRelationship();

        }
    }
}
