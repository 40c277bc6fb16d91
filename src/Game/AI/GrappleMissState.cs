/*
 * Ends a missed grapple: it plays the miss trigger and uses up the owner's action unless the
 * attack is free. On exit it puts the attack into recovery, clears its animation-event effects,
 * starts the decision-tree node's cooldown and marks the action finished.
 */
using UnityEngine;
using Onyx;
using Game.TacticalMode;

namespace Game.AI
{
	public class GrappleMissState : GrappleBaseState
	{
		public GrappleMissState()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			base.OnEnter();

			if(m_animationController)
			{
				m_animationController.PlayTrigger(AnimationController.AnimationTrigger.Miss);
			}

			if (m_attack.IsFreeAction == false)
			{
				AIController ai = Owner.GetComponent<AIController>();
				ai.AvailableAction = false;
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			
			if (m_attack != null)
			{
				m_attack.EnterRecovery();
				m_attack.ClearAllAnimEventVFX();
			}

			OwnerAI.BeginCooldown(m_actionParams.CurrentAction.DecisionTreeID, m_actionParams.CurrentAction.NodeID);
			
			m_actionParams.CurrentAction.IsActionFinished = true;
		}
	}
}
