/*
 * Shows the global ability tooltip for the glossary entry chosen in the inspector while the
 * pointer is over this object, and hides it when the pointer leaves.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Hovering over this element will show a descriptive tooltip 
    /// </summary>
    public class UIGlossaryTooltipTrigger : MonoBehaviour
    {
        /// <summary>
        /// Found on the first hover and then kept, so the child search runs again only while no
        /// widget has been found.
        /// </summary>
        IUIWidget m_widget;

        [Tooltip("The term to show a description of when this element is tooltipped.")]
        public GlossaryEntryGameDataReference Term = new GlossaryEntryGameDataReference();

        private void OnTooltip(bool over)
        {
            if (over)
            {
                if (m_widget == null)
                {
                    m_widget = GetComponentInChildren<IUIWidget>();
                }

                UIAbilityTooltip.GlobalShow(m_widget, new IAbilityTooltipContent[] { Term.Data, });
            }
            else
            {
                UIAbilityTooltip.GlobalHide();
            }
        }
    }
}
