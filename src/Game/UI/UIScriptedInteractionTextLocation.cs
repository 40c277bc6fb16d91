/*
 * Marks a UI spot where scripted-interaction text can appear for one text style, and gives access
 * to its UIContainer.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Defines a possible location for the text of a scripted interaction.")]
    [RequireComponent(typeof(UIContainer))]
    public class UIScriptedInteractionTextLocation : OnyxBehavior
    {
        [Tooltip("The style to use this location for.")]
        public ScriptedInteractionTextStyle Style;

        private UIContainer m_container;
        /// <summary>
        /// Looks up the container on first access and caches it.
        /// </summary>
        public UIContainer Container
        {
            get
            {
                if (m_container == null)
                {
                    m_container = this.GetComponent<UIContainer>();
                }
                return m_container;
            }
        }
    }
}
