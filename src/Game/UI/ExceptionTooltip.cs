/*
 * Wraps an exception as tooltip content: its type name is the display name whatever gender is
 * passed, its message is the body, and the icon is empty.
 */
using Game.GameData;
using System;
using UnityEngine;

namespace Game.UI {
    public class ExceptionTooltip : IAbilityTooltipContent, IDisplayName, IIcon
    {
        private Exception m_exception;

        public ExceptionTooltip(Exception exception)
        {
            m_exception = exception;
        }

        public string GetName(Gender gender)
        {
            return m_exception.GetType().Name;
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return m_exception.Message;
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }
    }
}
