/*
 * One behavior entry in the behavior list. SetBehavior labels the button with the behavior's name.
 * It shows the delete button only for editable behaviors and shows the cannot-edit sprite
 * otherwise. Clicking the entry makes it the editor's current behavior, and the edit buttons ask
 * the editor to remove or copy it.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{

    public class UIBehaviorGridItem : MonoBehaviour
    {        
        public UIMultiSpriteImageButton Button;
        public List<UIEditButton> EditButtons;
        public UISprite CannotEditSprite;

        [System.NonSerialized]
        public CustomAIBehavior Behavior;

        void Start()
        {
            Button.onClick += OnBehaviorClicked;
            for (int i = 0; i < EditButtons.Count; i++)
            {
                EditButtons[i].OnEditButtonClicked += OnEditButtonClicked;
            }            
        }

        public void SetBehavior(CustomAIBehavior behavior)
        {
            Behavior = behavior;
            Button.TextLabel.text = Behavior.Name;
            for (int i = 0; i < EditButtons.Count; i++)
            {
                // Only delete is hidden for a read-only behavior. Duplicate stays visible, so a
                // read-only behavior can still be copied.
                if(EditButtons[i].Type == UIEditButton.EditButtonType.Delete)
                {
                    EditButtons[i].gameObject.SetActive(behavior.CanEdit);
                }                
            }
            CannotEditSprite.gameObject.SetActive(!behavior.CanEdit);
        }

        private void OnBehaviorClicked(GameObject go)
        {
            UISingletonHudWindow<UIAIBehaviorEditor>.Instance.SetCurrentBehavior(Behavior);
        }

        private void OnEditButtonClicked(UIEditButton.EditButtonType buttonType)
        {
            // Button types other than Delete and Duplicate are ignored.
            switch (buttonType)
            {
                case UIEditButton.EditButtonType.Delete:
                    UISingletonHudWindow<UIAIBehaviorEditor>.Instance.RemoveBehavior(Behavior);
                    break;
                case UIEditButton.EditButtonType.Duplicate:
                    UISingletonHudWindow<UIAIBehaviorEditor>.Instance.CopyBehavior(Behavior);
                    break;
            }
        }
    }
}
