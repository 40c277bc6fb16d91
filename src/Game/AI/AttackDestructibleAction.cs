/*
 * Attack on an object that has a Destructible component instead of a character. The Destructible
 * is cached in Init after the base picks the first attack. The action remains valid until that
 * object reports it is destroyed.
 */
using Onyx;

using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public class AttackDestructibleAction : BaseAttackAction
	{
		public AttackDestructibleAction()
		{
		}

		protected override void Init()
		{
			base.Init();

			// Reads from m_target, so this relies on the object-target Init overload.
			m_targetDestructible = ComponentUtils.GetComponent<Destructible>(m_target);
		}

		public override void Reset()
		{
			base.Reset();
			m_targetDestructible = null;
		}

		public override bool IsValid()
		{
			// The Destructible checks run first, so base validity is reached only for a live
			// destructible.
			return m_target != null && m_targetDestructible != null && m_targetDestructible.IsDestroyed == false && base.IsValid();
		}

		public override float GetArrivalDistance()
		{
			var attack = Attack;
			// Uses the overload that takes the destructible rather than a target controller and
			// the forced flag.
			return m_ownerAIController.GetAttackArrivalDistance(attack, m_targetDestructible);
		}

		public override string GetDebugName()
		{
			return "Attack Destructible";
		}
		
		public override string GetDebugText()
		{
			return "TargetDestructable - " + (m_targetDestructible == null ? "None" : m_targetDestructible.name) + "\n" + base.GetDebugText();
		}

		protected Destructible m_targetDestructible;
	}
}
