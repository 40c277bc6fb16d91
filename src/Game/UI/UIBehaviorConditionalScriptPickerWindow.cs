/*
 * Modal picker that replaces the conditional script of one conditional set row. Show records the
 * source row and whether that row should be deleted on cancel. Picking a grid item applies the
 * script at once and closes the window; Accept reapplies a stored pick. Cancel and the public Hide
 * close the window and delete the row if Show asked for that. Every close path goes through
 * Hide(bool), which clears the delete flag, so one Show can delete the row at most once.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIBehaviorConditionalScriptPickerWindow : SingletonBehavior<UIBehaviorConditionalScriptPickerWindow>
    {       
        public UIMultiSpriteImageButton AcceptButton;
        public UIMultiSpriteImageButton CancelButton;

        public CustomAIConditionalScriptSetGameData SelectedConditionalScript;

        private UIBehaviorConditionalSetGridItem m_sourceConditionalSetItem;
        private UIBehaviorConditionalScriptGridItem m_selectedScript;
        private bool m_deleteConditionalOnCancel;

        public void Show(UIBehaviorConditionalSetGridItem source, bool deleteConditionalOnCancel)
        {           
            gameObject.SetActive(true);
            m_sourceConditionalSetItem = source;
            m_deleteConditionalOnCancel = deleteConditionalOnCancel;
            m_selectedScript = null;
        }

        public void Hide()
        {      
            // The public Hide counts as a cancel, so it also honours the delete-on-cancel flag.
            Hide(true);
        }

        private void Hide(bool fromCancel)
        {            
            // When fromCancel is false a script was applied, so the row is kept even if
            // deleteConditionalOnCancel was set.
            if (fromCancel && m_deleteConditionalOnCancel) 
            {
                m_sourceConditionalSetItem.Delete();
            }
            m_deleteConditionalOnCancel = false;
            gameObject.SetActive(false);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            AcceptButton.onClick += OnAcceptClicked;
            CancelButton.onClick += OnCancelClicked;
        }

        public void OnScriptSelected(UIBehaviorConditionalScriptGridItem conditionalScript)
        {
            m_selectedScript = conditionalScript;            
            m_sourceConditionalSetItem.SetConditional(m_selectedScript.ConditionalScriptData);
            Hide(false);
        }

        private void OnAcceptClicked(GameObject go)
        {
            // Show resets the selection to null, so Accept does nothing until a grid item has been
            // picked.
            if (m_selectedScript == null)
            {
                return;
            }
            m_sourceConditionalSetItem.SetConditional(m_selectedScript.ConditionalScriptData);
            Hide(false);
        }

        private void OnCancelClicked(GameObject go)
        {
            // The flag is cleared before Hide(true) runs, so Hide does not delete the same row a
            // second time.
            if (m_deleteConditionalOnCancel) 
            {
                m_sourceConditionalSetItem.Delete();
                m_deleteConditionalOnCancel = false;
            }
            Hide(true);

        }
    }
}
