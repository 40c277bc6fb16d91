/*
 * On hover, an AI script dropdown entry puts its description into the AI customizer tooltip.
 * Hover-off and other content types are ignored.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIDropdownAiScriptItem : UIDropdownItem
    {
        private void OnHover(bool state)
        {
            if (state && m_content is UICharacterAiScriptDropdown.AIDecisionTreeDropdownItem)
            {
                UICharacterAiScriptDropdown.AIDecisionTreeDropdownItem script = (UICharacterAiScriptDropdown.AIDecisionTreeDropdownItem)m_content;
                // An entry that has no decision tree falls back to a fixed GUI table string
                // instead of asking the entry for a description.
                if (script.DecisionTree != null)
                {
                    UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(script.GetDisplayDescription());
                }
                else
                {
                    UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(GuiStringTable.GetText(2267));
                }
            }
        }
    }
}
