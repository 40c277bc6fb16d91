/*
 * One row in the conditional set grid that edits a single AIConditionalSet held by the parent
 * grid. SetConditionalSet binds the row to its parent and its data, shows the And label when
 * asked, and syncs the Not toggle. It also enables the row's controls only when the editor's
 * current behavior can be edited. Clicking the conditional opens the script picker, which calls
 * SetConditional back on this row. The Not toggle writes straight into the set, while delete and
 * duplicate are passed to the parent grid, which rebuilds its rows.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIBehaviorConditionalSetGridItem : MonoBehaviour, IAbilityTooltipContent, IDisplayName, IIcon
    {
        private AIConditionalSet m_conditionalSet;
        private UIBehaviorConditionalSetItemGrid m_parent;

        public UIMultiSpriteImageButton ConditionalButton;
        public UIMultiSpriteImageButton NotButton;
        public TextMeshPro AndLabel;

        public List<UIEditButton> EditButtons;

        /// <summary>
        /// Handlers are wired once here, while data is bound later, and possibly many times,
        /// through SetConditionalSet.
        /// </summary>
        public void Start()
        {
            ConditionalButton.onClick += OnConditionalClicked;
            ConditionalButton.onTooltip += OnConditionalTooltip;
            NotButton.OnToggleStateChanged.Subscribe(new System.Action<UIMultiSpriteImageButton, bool>(OnNotButtonToggled));
            for (int i = 0; i < EditButtons.Count; i++)
            {
                EditButtons[i].OnEditButtonClicked += OnEditButtonClicked;
            }
        }

        public void SetConditionalSet(UIBehaviorConditionalSetItemGrid parent, AIConditionalSet conditionalSet, bool showAnd)
        {
            m_parent = parent;
            m_conditionalSet = conditionalSet;
            ConditionalButton.TextLabel.text = m_conditionalSet.ConditionalSet.GetDisplayName();
            AndLabel.gameObject.SetActive(showAnd);
            RefreshNotButton();
            // For a read-only behavior, both buttons are disabled and every edit button is hidden.
            bool canEdit = UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit;
            ConditionalButton.SetEnabled(canEdit);
            NotButton.SetEnabled(canEdit);
            for (int i = 0; i < EditButtons.Count; i++)
            {
                EditButtons[i].gameObject.SetActive(canEdit);
            }
        }

        public void SetConditional(CustomAIConditionalScriptSetGameData condtional)
        {
            // Writes into the AIConditionalSet held by this row and refreshes the label from the
            // new script.
            m_conditionalSet.ConditionalSet = condtional;
            ConditionalButton.TextLabel.text = m_conditionalSet.ConditionalSet.GetDisplayName();
        }

        public void OnConditionalClicked(GameObject go)
        {
            // Passes false because choosing a new script for a row that already exists must not
            // delete that row on cancel.
            UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ScriptPickerWindow.Show(this, false);
        }

        private void OnConditionalTooltip(GameObject go, bool over)
        {
            if (over)
            {
                UIBaseTooltip.GlobalShowGeneric(ConditionalButton.GetComponentInChildren<UISprite>(), this);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        public void OnNotButtonToggled(UIMultiSpriteImageButton button, bool state)
        {
            // The toggle state is stored directly, so no separate save step is needed.
            m_conditionalSet.ShouldNotConditional = state;
        }

        public void SetNonDuplicateEditButtonsEnabled(bool enabled)
        {
            for (int i = 0; i < EditButtons.Count; i++)
            {
                // Duplicate is skipped so that copying stays available when the parent disables
                // the other buttons because only one set remains.
                if (EditButtons[i].Type != UIEditButton.EditButtonType.Duplicate)
                {
                    EditButtons[i].SetEnabled(enabled);
                }
            }
        }

        private void RefreshNotButton()
        {
            NotButton.SetToggleState(m_conditionalSet.ShouldNotConditional);
        }

        private void OnEditButtonClicked(UIEditButton.EditButtonType buttonType)
        {
            switch (buttonType)
            {
                case UIEditButton.EditButtonType.Delete:
                    Delete();
                    break;
                case UIEditButton.EditButtonType.Duplicate:
                    m_parent.DuplicateConditional(m_conditionalSet);
                    break;
            }
        }

        public void Delete()
        {
            // The parent removes the set from its list and rebuilds every row, this one included.
            m_parent.RemoveConditional(m_conditionalSet);
        }

        public string GetName(Gender gender)
        {
            // Gender is not used. The name is the set's DisplayName looked up in the CustomAI
            // string table.
            return StringTableManager.GetText(StringTableType.CustomAI, m_conditionalSet.ConditionalSet.DisplayName);
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return string.Empty;
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }
    }
}
