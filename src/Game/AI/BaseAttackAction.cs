/*
 * Shared weapon-attack logic for character and destructible attacks. Normally Attack asks the
 * owner's controller for the desired attack against the target on every access, so it can change
 * during the action's life. For a full attack, Attack is fixed to the attack captured at Init, and
 * SecondaryAttack returns the controller's other attack when the two are compatible.
 */
using System;

using Onyx;

using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public class BaseAttackAction : Action
	{
		public BaseAttackAction()
		{
		}

		/// <summary>
		/// Switches Attack to the attack captured at Init and enables SecondaryAttack; Reset clears
		/// it.
		/// </summary>
		public bool IsFullAttack
		{
			get;
			set;
		}

		public bool IsAutomatic
		{
			get;
			set;
		}

		public override AttackBase Attack
		{
			get 
			{
				if (IsFullAttack)
					return m_firstAttack;

				return m_ownerAIController.GetDesiredAttack(m_target);
			}

		}

		public override AttackBase SecondaryAttack
		{
			get 
			{
				if (IsFullAttack)
				{
					var attack = m_ownerAIController.GetOtherAttack(Attack);

					if (AIController.AreAttacksCompatible(Attack, attack))
						return attack;
				}

				return null;
			}
		}

		public override void Reset()
		{
			base.Reset();

			IsFullAttack = false;
			m_firstAttack = null;
		}

		protected override void Init()
		{
			base.Init();

			// Captured after base Init because it needs m_ownerAIController; it is used only while
			// IsFullAttack is set.
			m_firstAttack = m_ownerAIController.GetDesiredAttack(m_target);
		}

		public override bool IsValid()
		{
			// If this is an automatic attack, but the target is friendly, don't use it.
			if(IsHostileAction() && IsAutomatic && m_targetFaction.GetRelationship(m_ownerFaction) == Relationship.Friendly)
				return false;

			return base.IsValid();
		}

		public override ActionType GetActionType()
		{
			return ActionType.Attack;
		}

		public override bool	IsHostileAction()
		{
			return (Attack.IsHostile(m_target));
		}

		/// <summary>
		/// Firearm attacks are checked with IsBaseReady rather than their IsReady override. With no
		/// owner controller or no attack the action is not ready.
		/// </summary>
		public override bool IsReady()
		{
			if (m_ownerAIController != null)
			{
				var attack = Attack;
				if (attack != null)
				{
					{
						AttackFirearm attackFirearm = attack as AttackFirearm;
						if (attackFirearm != null)
							return attackFirearm.IsBaseReady();
					}

					return attack.IsReady();
				}
			}

			return false;
		}

		public override bool GetAsCloseAsPossibleToTarget()
		{
			var attack = Attack;
			// Ranged attacks return false, so only non-ranged attacks ask to get as close as
			// possible.
			return !(attack is AttackRanged);
		}
		
		/// <summary>
		/// Action type and hostility are compared before the base field comparison.
		/// </summary>
		public override bool Equals(Action other)
		{
			var actionType = GetActionType();

			if (actionType.Equals(other.GetActionType()) == false)
				return false;

			if (IsHostileAction().Equals(other.IsHostileAction()) == false)
				return false;

            return base.Equals(other);   
		}

		private AttackBase m_firstAttack;
	}
}
