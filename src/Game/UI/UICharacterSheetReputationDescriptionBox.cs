/*
 * Shows a details line and a description for the character sheet's reputation section, or swaps
 * the description for a relationship history table. Set writes both labels, hides the divider when
 * details are empty, and always shows the description with the table hidden. SetHistory fills the
 * table and then flips that visibility through ShowHistory. Changing the selected character or
 * waking clears both labels, and while enabled the box is reachable through the static Instance.
 */
namespace Game.UI
{
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;

    public class UICharacterSheetReputationDescriptionBox : UIParentSelectorListener<CharacterStats>
    {
        [SerializeField]
        private TextMeshPro m_detailsLabel;
        [SerializeField]
        private UIWidget m_divider;
        [SerializeField]
        private TextMeshPro m_descriptionLabel;
        [SerializeField]
        private UICharacterSheetRelationshipHistory m_historyTable;

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            this.Set(string.Empty, string.Empty);
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            this.Set(string.Empty, string.Empty);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Instance is cleared only if it still points here, so disabling one box does not wipe
            // a different box that enabled after it.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Instance = this;
        }

        public void Set(string details, string description)
        {
            // The divider is faded through alpha rather than deactivated, so Set("", text) shows
            // only the description with no separator.
            if (string.IsNullOrEmpty(details))
            {
                this.m_divider.alpha = 0f;
            }
            else
            {
                this.m_divider.alpha = 1f;
            }
            this.m_detailsLabel.text = details;
            this.m_descriptionLabel.text = description;
            this.m_descriptionLabel.gameObject.SetActive(true);
            this.m_historyTable.gameObject.SetActive(false);
        }

        public void SetHistory(List<RelationshipHistoryNode> history)
        {
            this.m_historyTable.SetHistory(history);
            // ShowHistory runs after the table is filled, and any later Set call switches back to
            // the description view.
            this.ShowHistory(true);
        }

        public void ShowHistory(bool show)
        {
            this.m_descriptionLabel.gameObject.SetActive(!show);
            this.m_historyTable.gameObject.SetActive(show);
        }

        public static UICharacterSheetReputationDescriptionBox Instance { get; private set; }
    }
}
