/*
 * Modal picker for the targeting preference of one action set. Show records the source row and
 * clears any earlier pick before it activates the window, so the grid can ask for that row's
 * supported preferences as it enables. Selecting a grid item applies the preference to the source
 * at once and closes the window. Accept reapplies a stored pick if there is one, and Cancel just
 * closes without changes.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UIBehaviorTargetPreferencePickerWindow : SingletonBehavior<UIBehaviorTargetPreferencePickerWindow>
    {
        public UIMultiSpriteImageButton AcceptButton;
        public UIMultiSpriteImageButton CancelButton;

        public AITargetingPreferenceGameData TargetingPreferenceData;

        private UIBehaviorActionSetGridItem m_sourceActionSetItem;
        private UIBehaviorTargetPreferenceGridItem m_selectedTargetPreference;

        public void Show(UIBehaviorActionSetGridItem source)
        {            
            m_sourceActionSetItem = source;
            m_selectedTargetPreference = null;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void OnyxStart()
        {
            AcceptButton.onClick += OnAcceptClicked;
            CancelButton.onClick += OnCancelClicked;            
        }

        public List<AITargetingPreferenceGameData> GetSupportedTargetingFilters()
        {
            // Only meaningful after Show, since it reads the source row's current preference.
            return CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(m_sourceActionSetItem.GetPreference());                        
        }

        public void OnTargetPreferenceSelected(UIBehaviorTargetPreferenceGridItem targetPreferenceData)
        {
            m_selectedTargetPreference = targetPreferenceData;            
            m_sourceActionSetItem.OnPreferenceChanged(targetPreferenceData.TargetPreferenceData);
            Hide();
        }

        private void OnAcceptClicked(GameObject go)
        {            
            // Nothing is applied when no item has been picked since the last Show.
            if (m_selectedTargetPreference != null)
                m_sourceActionSetItem.OnPreferenceChanged(m_selectedTargetPreference.TargetPreferenceData);
            Hide();
        }

        private void OnCancelClicked(GameObject go)
        {
            Hide();
        }
    }
}
