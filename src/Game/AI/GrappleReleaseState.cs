/*
 * Ends a grapple after release: it uses up the owner's action unless the attack is free. On exit
 * it puts the attack into recovery, clears its effects, starts the node's cooldown and finishes
 * the action.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
	public class GrappleReleaseState : GrappleBaseState
	{
		public GrappleReleaseState()
		{
		}

		public override void OnEnter()
		{
			base.OnEnter();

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
