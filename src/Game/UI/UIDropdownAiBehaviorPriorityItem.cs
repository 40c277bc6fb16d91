/*
 * On hover, a priority dropdown entry shows its description in the AI customizer tooltip. The text
 * is looked up from the string table and string ID carried by the entry's data.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIDropdownAiBehaviorPriorityItem : UIDropdownItem
    {
        private void OnHover(bool state)
        {
            if (state && m_content is UIAIDecisionTreeSelectionTypeDropdownData)
            {
                UIAIDecisionTreeSelectionTypeDropdownData script = (UIAIDecisionTreeSelectionTypeDropdownData)m_content;
                UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(StringTableManager.GetText(script.DescStringTable, script.DescStringID));
            }
        }
    }
}
