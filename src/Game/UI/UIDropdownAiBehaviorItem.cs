/*
 * When the pointer enters a dropdown entry holding behaviour-selection data, its Desc text goes to
 * the AI customizer tooltip. Leaving the entry, or any other content type, does nothing.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIDropdownAiBehaviorItem : UIDropdownItem
    {
        private void OnHover(bool state)
        {
            if (state && m_content is UICharacterBehaviorSelectDropdownData)
            {
                UICharacterBehaviorSelectDropdownData behavior = (UICharacterBehaviorSelectDropdownData)m_content;
                UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(behavior.Desc);
            }
        }
    }
}
