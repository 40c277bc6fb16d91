/*
 * Caches the owner's AI and animation controllers on entry and clears the current animation on the
 * first update, leaving the owner with no animation playing.
 */
using UnityEngine;
using Onyx;

namespace Game.AI
{
	public class IdleState : AIState
	{
		protected AIController m_aiController;
		protected AnimationController m_animationController;

		public IdleState()
		{
		}

		public override void Reset()
		{
			base.Reset();
			m_aiController = null;
			m_animationController = null;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			m_aiController = Owner.GetComponent<AIController>();
			m_animationController = Owner.GetComponent<AnimationController>();
		}

		public override void OnFirstUpdate()
		{
			base.OnFirstUpdate();

			if (m_animationController != null)
			{
				m_animationController.ClearCurrentAnimation();
			}
		}
	}
}
