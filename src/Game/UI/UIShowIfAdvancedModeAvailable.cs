/*
 * Makes its widget visible only when the nearest IAdvancedModeCapable parent shows basic content
 * and at least one IAdvancedModeContent under that parent has advanced content. It works as a hint
 * that more detail is available. The content list is gathered once on awake, and alpha is
 * recomputed every frame.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(IUIWidget))]
    public class UIShowIfAdvancedModeAvailable : OnyxBehavior
    {
        private bool AnyChildHasAdvancedContent
        {
            get
            {
                for (int i = 0; i < this.m_childContents.Length; i += 1)
                {
                    if (this.m_childContents[i].HasAdvancedContent)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Found on awake with GetComponentInParent; if none is found the component logs an error
        /// and disables itself.
        /// </summary>
        private IAdvancedModeCapable m_parent;
        private IAdvancedModeContent[] m_childContents;
        private IUIWidget m_widget;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_parent = GetComponentInParent<IAdvancedModeCapable>();
            if (m_parent == null)
            {
                Debug.LogError("UIShowIfAdvancedModeAvailable does not have a parent IAdvancedModeCapable.", this);
                enabled = false;
            }
            else
            {
                // The true argument also collects inactive children. The advanced content objects
                // are usually inactive while basic mode is shown.
                m_childContents = ((Component)m_parent).GetComponentsInChildren<IAdvancedModeContent>(true);
            }

            m_widget = GetComponent<IUIWidget>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Example: one child has advanced content and the parent is in basic mode, so alpha is
            // 1. When the parent switches to advanced, alpha becomes 0.
            m_widget.alpha = AnyChildHasAdvancedContent && !m_parent.IsAdvancedMode ? 1 : 0;
        }
    }
}
