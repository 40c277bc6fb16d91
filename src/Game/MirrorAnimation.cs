/*
 * Makes a visual-only copy's Animator follow a parent character's animation. Init stores both
 * controllers and starts a two-update countdown. When the countdown reaches zero, the copy's child
 * Animator is attached to the parent's AnimPlayer and given the parent Avatar's parameters, and
 * destruction detaches it again.
 */
using Onyx;
using UnityEngine;

namespace Game
{
    // Add this component to the Mirror Reflection (visual only - pass no actions) for a given character.
    // Meant for the Reflection VFX attack on player character.  Keeps momo-copy in time with main character.
    public class MirrorAnimation : OnyxBehavior
    {
        private AnimationController m_parentController;
        private AnimationController m_animationController;
        /// <summary>
        /// Updates left before attaching; zero means no attach is pending.
        /// </summary>
        private int m_initializeDelay;

        protected override void OnyxDestroy()
        {
            if (m_parentController != null)
            {
                Animator anim = GetComponentInChildren<Animator>();
                if (anim)
                {
                    m_parentController.AnimPlayer.RemoveAttachment(anim);
                }
            }
            base.OnyxDestroy();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (m_initializeDelay > 0)
            {
                --m_initializeDelay;
                // With 2 from Init, the first update leaves 1 and returns, and the second reaches
                // 0 and attaches. If a controller is missing at zero, the counter stays at zero,
                // so no later attach is tried.
                if ((m_initializeDelay > 0) || (m_parentController == null) || (m_animationController == null))
                {
                    return;
                }
                Animator anim = GetComponentInChildren<Animator>();
                if (anim)
                {
                    m_parentController.AnimPlayer.AddAttachment(anim);
                    m_parentController.AnimPlayer.CopyAnimatorParameters(m_parentController.Avatar, anim);
                }
            }
        }

        public void Init(AnimationController animationController, Mover mover)
        {
            m_initializeDelay = 2;
            m_animationController = GetComponent<AnimationController>();
            m_parentController = animationController;
        }

    }
}
