/*
 * Weapon attack against a character. Init starts battle-cry chatter for the owner. The action
 * stays valid only while the target has an AIController and a Faction, is targetable, and is
 * accepted by the current attack's data.
 */
using System;

using Onyx;

using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public class AttackAction : BaseAttackAction
	{
		public AttackAction()
		{
		}

		protected override void Init()
		{
			base.Init();
			
			SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(ChatterEventType.Battlecry, m_owner);
		}

		public override bool IsValid()
		{
			if(m_target != null && m_targetAIController != null && m_targetFaction != null)
			{
				// Attack is read once into a local, because for a non-full attack each access asks
				// the controller again.
				var attack = Attack;

				// Check attack against m_target, m_ownerFaction, target (a.k.a. m_targetFaction) > type(a.k.a. Attack)
				if(attack != null && m_targetFaction.Health.DecisionTreeIsTargetable() && attack.AttackData.DecisionTreeIsValidTarget(m_targetFaction, m_ownerFaction, attack.AbilityOrigin))
					return base.IsValid();
			}

			return false;
		}

		/// <summary>
		/// Requires the other action to be an AttackAction using an equal attack before the base
		/// attack checks run.
		/// </summary>
		public override bool Equals(Action other)
		{
			if ((other is AttackAction) == false)
				return false;

			if (Attack.Equals(other.Attack) == false)
				return false;

			return base.Equals(other);
		}

		public override float GetArrivalDistance()
		{
			var attack = Attack;
			// The arrival distance comes from the owner's controller, using the attack, the
			// target's controller and whether the action is forced.
			return m_ownerAIController.GetAttackArrivalDistance(attack, m_targetAIController, IsForced);
		}

		public override string GetDebugName()
		{
			return "Use Weapon";
		}

		public override string GetDebugText()
		{
			// Any attack that is not AttackMelee is labelled Ranged.
			return "Attack Ability - " + (Attack != null ? (Attack is AttackMelee ? "Melee" : "Ranged") + "\n" + base.GetDebugText() : "None");
		}
	}
}
