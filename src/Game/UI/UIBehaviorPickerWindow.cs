using Onyx;
using System;
using TMPro;
using UnityEngine;



namespace Game.UI
{
    /// <summary>
    /// A single picker window that assigns a behaviour to one slot button. Show records the target
    /// character and the calling slot, sets the title from the character's class, and activates the
    /// window. Clicking a grid item applies that behaviour to the slot at once and hides the
    /// window. Accept re-applies the last clicked item if there is one, and Cancel only hides.
    /// </summary>
    public class UIBehaviorPickerWindow : SingletonBehavior<UIBehaviorPickerWindow>
    {

        public UIMultiSpriteImageButton AcceptButton;
        public UIMultiSpriteImageButton CancelButton;
        public TextMeshPro TitleLabel;

        [NonSerialized]
        public CustomAIBehavior SelectedCustomAIBehavior = null;
        [NonSerialized]
        public CharacterStats SourceCharacter = null;

        private UIAiCustomizerSelectedBehaviorButton m_sourceSelectedBehaviorItem = null;

        private UIBehaviorPickerGridItem m_selectedBehavior = null;

        public void Show(CharacterStats sourceCharacter, UIAiCustomizerSelectedBehaviorButton source)
        {
            // Set before SetActive so that the grid's enable handler builds its list for this
            // character.
            this.SourceCharacter = sourceCharacter;
            m_selectedBehavior = null;
            this.TitleLabel.text = GuiStringTable.Format(4064, GuiStringTable.GetText(sourceCharacter.GetClassTitleStringID()));
            gameObject.SetActive(true);
            m_sourceSelectedBehaviorItem = source;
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

        public void OnScriptSelected(UIBehaviorPickerGridItem conditionalScript)
        {
            m_selectedBehavior = conditionalScript;
            // The choice takes effect right away, with no staged state waiting for Accept.
            m_sourceSelectedBehaviorItem.SetBehavior(m_selectedBehavior.CustomBehavior);
            this.Hide();
        }
        void OnAcceptClicked(GameObject go)
        {
            // Stays null until some item has been clicked, so Accept with nothing picked just
            // hides the window.
            if (m_selectedBehavior != null)
            {
                m_sourceSelectedBehaviorItem.SetBehavior(m_selectedBehavior.CustomBehavior);
            }
            this.Hide();
        }
        void OnCancelClicked(GameObject go)
        {
            this.Hide();
        }
    }
}
