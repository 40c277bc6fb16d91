/*
 * Modal picker for the targeting filter of one action set. Show stores the source row and clears
 * the pick before it activates the window, and the grid then calls GetSupportedTargetingFilters.
 * That method chooses filters based on whether the row uses an ability, a consumable, or a plain
 * action. Clicking a grid item applies the filter and closes the window, Accept reapplies a stored
 * pick, and Cancel closes without changes.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UIBehaviorTargetTypePickerWindow : SingletonBehavior<UIBehaviorTargetTypePickerWindow>
    {
        public UIMultiSpriteImageButton AcceptButton;
        public UIMultiSpriteImageButton CancelButton;

        public CustomAITargetingFilterGameData TargetingTypeData;

        private UIBehaviorActionSetGridItem m_sourceActionSetItem;
        private UIBehaviorTargetTypeGridItem m_selectedTargetFilter;

        public void Show(UIBehaviorActionSetGridItem source)
        {            
            m_sourceActionSetItem = source;
            m_selectedTargetFilter = null;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            AcceptButton.onClick += OnAcceptClicked;
            CancelButton.onClick += OnCancelClicked;            
        }

        public List<CustomAITargetingFilterGameData> GetSupportedTargetingFilters()
        {
            // Precedence runs ability first, then consumable, then plain action type. Example: a
            // row with no ability but with a consumable gets the consumable's filters, whatever
            // its action type is.
            if (!DataObject.IsNullOrEmpty(m_sourceActionSetItem.GetAbility()))
            {
                return CustomAIBehaviorManager.GetSupportedTargetingFiltersForAbility(m_sourceActionSetItem.GetAbility());
            }
            else if (!DataObject.IsNullOrEmpty(m_sourceActionSetItem.GetConsumable()))
            {
                return CustomAIBehaviorManager.GetSupportedTargetingFiltersForConsumable(m_sourceActionSetItem.GetConsumable());
            }
            else
            {
                return CustomAIBehaviorManager.GetSupportedTargetFiltersForAction(m_sourceActionSetItem.GetActionType());
            }
        }

        public void OnTargetFilterSelected(UIBehaviorTargetTypeGridItem targetTypeData)
        {
            m_selectedTargetFilter = targetTypeData;            
            m_sourceActionSetItem.OnTargetingFilterChanged(targetTypeData.TargetFilterData);
            Hide();
        }

        private void OnAcceptClicked(GameObject go)
        {            
            // Nothing is applied when no item has been picked since the last Show.
            if (m_selectedTargetFilter != null)
            {
                m_sourceActionSetItem.OnTargetingFilterChanged(m_selectedTargetFilter.TargetFilterData);
            }
            Hide();
        }

        private void OnCancelClicked(GameObject go)
        {
            Hide();
        }
    }
}
