/*
 * Holds the grapple: on the first update it pushes a Grabbed behavior onto the target's AI and
 * records the target only if the push succeeds. On the detach event it asks a still-grabbed
 * target's state to prepare to exit, clears the record and ends this state.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
	public class GrappleState : GrappleBaseState
	{
		public GrappleState() : base()
		{
		}

		public override void OnFirstUpdate()
		{
			base.OnFirstUpdate();

			AIController targetAI = m_attack.TargetObject.GetComponent<AIController>();
			if (targetAI)
			{
				AIBehavior grapple = AIBehaviorManager.AllocateGrabbedBehavior(m_attack as AttackGrapple);
				if (targetAI.BehaviorStack.PushBehavior(grapple))
				{
					OwnerAI.GrappleTarget = targetAI;
				}
			}
		}

		protected override void OnEventDetachTarget(GameObject sender)
		{
			base.OnEventDetachTarget(sender);

			AIController targetAI = m_attack.TargetObject.GetComponent<AIController>();
			// The Grabbed check leaves alone a target that has already moved on to another
			// behavior; the state still finishes either way.
			if (targetAI && targetAI.GetCurrentBehaviorType() == Game.GameData.AIBehaviorType.Grabbed)
			{
				targetAI.BehaviorStack.CurrentBehavior.CurrentState.PrepareForExit();
				OwnerAI.GrappleTarget = null;
			}

			m_isStateFinished = true;
		}
	}
}
