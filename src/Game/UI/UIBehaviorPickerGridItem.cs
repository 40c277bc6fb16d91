/*
 * One clickable entry in the behaviour picker grid, holding the behaviour it shows. A click hands
 * the whole item to the picker window singleton, which then reads CustomBehavior from it.
 */
using System;
using UnityEngine;



namespace Game.UI
{
    public class UIBehaviorPickerGridItem : MonoBehaviour
    {
        public UIMultiSpriteImageButton Button;

        [System.NonSerialized]
        public CustomAIBehavior CustomBehavior = null;

        void Start()
        {
            this.Button.onClick += OnButtonClicked;
        }

        public void SetBehavior(CustomAIBehavior behavior)
        {
            CustomBehavior = behavior;
            Button.TextLabel.text = behavior.Name;
        }

        public void OnButtonClicked(GameObject go)
        {
            UIBehaviorPickerWindow.Instance.OnScriptSelected(this);
        }

    }

}
