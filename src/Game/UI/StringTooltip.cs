/*
 * Wraps a fixed string as tooltip content, with an empty name and an empty sprite icon, so plain
 * text can be shown where these tooltip interfaces are expected.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI {
    public class StringTooltip : IAbilityTooltipContent, IDisplayName, IIcon
    {
        private string m_string;

        public StringTooltip(string text)
        {
            m_string = text;
        }

        public string GetName(Gender gender)
        {
            return string.Empty;
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return m_string;
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }
    }
}
