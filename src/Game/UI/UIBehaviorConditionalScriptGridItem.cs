/*
 * Shows one selectable conditional script as a button in the picker grid. SetConditionalScript
 * stores the data and labels the button with its display name. A click hands this item to the
 * picker window singleton, which reads ConditionalScriptData and applies it.
 */
using Game.GameData;
using Onyx;
using System;
using UnityEngine;

namespace Game.UI
{
    public class UIBehaviorConditionalScriptGridItem : MonoBehaviour
    {
        public UIMultiSpriteImageButton Button;      

        /// <summary>
        /// Filled at runtime by SetConditionalScript, so Unity does not serialize it.
        /// </summary>
        [NonSerialized]
        public CustomAIConditionalScriptSetGameData ConditionalScriptData;

        void Start()
        {
            Button.onClick += OnButtonClicked;
        }

        public void SetConditionalScript(CustomAIConditionalScriptSetGameData conditionalScriptData)
        {
            ConditionalScriptData = conditionalScriptData;
            Button.TextLabel.text = conditionalScriptData.GetDisplayName();
        }

        public void OnButtonClicked(GameObject go)
        {
            UIBehaviorConditionalScriptPickerWindow.Instance.OnScriptSelected(this);
        }
    }
}
