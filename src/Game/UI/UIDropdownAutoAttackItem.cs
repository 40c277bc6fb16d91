/*
 * On hover, an auto-attack dropdown entry shows the GUI table description for its Setting in the
 * AI customizer tooltip.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIDropdownAutoAttackItem : UIDropdownItem
    {
        private void OnHover(bool state)
        {
            if (state && m_content is UICharacterAutoAttackDropdownData)
            {
                UICharacterAutoAttackDropdownData data = (UICharacterAutoAttackDropdownData)m_content;
                UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(GuiStringTable.GetAutoAttackTypeDesc(data.Setting));
            }
        }
    }
}
