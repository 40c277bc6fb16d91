/*
 * Grapple attempt from an ability. SetAbility caches the ability's attack, and that attack drives
 * hostility, readiness and arrival distance. The action is valid only for a target with an
 * AIController and a Faction that is targetable and accepted by the attack data.
 */
using System;

using Onyx;

using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public class GrappleAction : Action
	{
		public GrappleAction()
		{
		}

		public override GenericAbility Ability
		{
			get 
			{
				return m_ability;
			}
		}

		public override AttackBase Attack
		{
			get { return m_attack; }
		}

		public override ActionType GetActionType()
		{
			return ActionType.Grapple;
		}

		public override bool IsHostileAction()
		{
			// Hostility is decided by the attack against the current target.
			return Attack.IsHostile(m_target);
		}

		public override void Reset()
		{
			base.Reset();

			m_attack = null;
		}

		public override bool IsValid()
		{
			// All four references must be present before the targeting checks run; otherwise the
			// action is invalid.
			if (m_target != null && m_targetAIController != null && m_targetFaction != null && m_attack != null)
			{
				if (m_targetFaction.Health.DecisionTreeIsTargetable() && m_attack.AttackData.DecisionTreeIsValidTarget(m_targetFaction, m_ownerFaction, m_attack.AbilityOrigin))
					return base.IsValid();
			}

			return false;
		}

		public override float GetArrivalDistance()
		{
			// The arrival distance comes from the owner's controller, using the grapple attack,
			// the target's controller and the forced flag.
			return m_ownerAIController.GetAttackArrivalDistance(m_attack, m_targetAIController, IsForced);
		}

		public override bool IsReady()
		{
			return m_attack != null && m_attack.IsReady();
		}

		public override bool GetAsCloseAsPossibleToTarget()
		{
			// Grapples stop at arrival distance rather than closing in as far as possible.
			return false;
		}

		public void SetAbility(GenericAbility ability)
		{
			m_ability = ability;

			// A null ability leaves the cached attack unchanged.
			if (ability != null)
				m_attack = ability.Attack;
		}

		public override string GetDebugName()
		{
			// The debug name comes from the attack rather than the ability.
			if (m_attack != null)
				return IDisplayNameUtilities.GetName(m_attack);
			else
				return "Invalid Grapple";
		}
		
		public override string GetDebugText()
		{
			return "Grapple - " + (m_attack != null ? IDisplayNameUtilities.GetName(m_attack) + "\n" + base.GetDebugText() : "None");
		}

		/// <summary>
		/// Ability from which the attack came
		/// </summary>
		private GenericAbility m_ability;
		private AttackBase	m_attack;
	}
}
