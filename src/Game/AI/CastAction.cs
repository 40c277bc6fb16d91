/*
 * Ability cast. SetAbility applies empower and shape adjustment to the ability, then caches its
 * primary and secondary attacks. When the two attacks are incompatible, the owner's controller
 * picks one valid attack and the secondary is dropped. The cached attacks then drive target
 * forcing, line of sight, hostility, arrival distance and readiness. SetAbility reads
 * m_ownerAIController and m_target, so it belongs after Init.
 */
using System;

using Game.GameData;
using Onyx;

using UnityEngine;

namespace Game.AI
{
	public class CastAction : Action
	{
		public CastAction()
		{
		}

		public override GenericAbility Ability
		{
			get
			{
				return m_ability;
			}
		}

		public override AttackBase 	Attack
		{
			get
			{
				return m_attack;
			}
		}

		public override AttackBase SecondaryAttack
		{
			get { return m_secondaryAttack; }
		}

		public override ActionType GetActionType()
		{
			return ActionType.Cast;
		}

		public override bool ShouldForceTarget
		{
			get
			{
				// An attack that drops its target does not force the target.
				if(m_attack != null)
					return !m_attack.DropsTarget;

				return base.ShouldForceTarget;
			}
		}

		public override bool RequiresLOS
		{
			get
			{
				// Attacks that use only a target direction do not need line of sight.
				if(m_attack != null)
					return !m_attack.TargetDirectionOnly;

				return base.RequiresLOS;
			}
		}

		public override void Reset()
		{
			base.Reset();

			m_ability = null;
			m_empower = false;
			m_shapeAdjust = 1.0f;
			m_attack = null;
			m_secondaryAttack = null;
		}

		/// <summary>
		/// The empower and shape values are written onto the ability object itself as well as
		/// stored on this action.
		/// </summary>
		public void SetAbility(GenericAbility ability, bool empower = false, float shapeAdjust = 1.0f)
		{
			m_ability = ability;
			m_empower = empower;
			m_shapeAdjust = shapeAdjust;
			
			if(m_ability != null)
			{
				m_ability.Empowered = empower;
				m_ability.ShapeAdjust = shapeAdjust;

				m_attack = m_ability.Attack;
				m_secondaryAttack = m_ability.SecondaryAttack;

				if (AIController.AreAttacksCompatible(m_attack, m_secondaryAttack) == false)
				{
					m_attack = m_ownerAIController.PickValidAttack(m_attack, m_secondaryAttack, m_target);
					m_secondaryAttack = null;
				}
			}
		}

		public bool	IsEmpowered()
		{
			return m_empower;
		}

		public float GetShapeAdjustValue()
		{
			return m_shapeAdjust;
		}

		public bool	IsCastingWithPrimaryAttack()
		{
			return m_ability != null && m_ability.UsePrimaryOrFullAttack;
		}

		public override bool	IsHostileAction()
		{
			return Attack != null && Attack.IsHostile(m_target);
		}

		/// <summary>
		/// The ability must have an owner, have resources and not carry the Disabled bit. With a
		/// target faction and an attack, a self-target goes straight to base validity; any other
		/// target must be targetable and accepted by the attack data. With a target faction but no
		/// attack, being targetable is enough. Otherwise the action is valid only when there is no
		/// target object, as for a position-targeted cast.
		/// </summary>
		public override bool IsValid()
		{
            if (m_ability != null)
            {
                if (m_ability.Owner == null)
                    return false;

                if (m_ability.OutOfResources)
                    return false;

				// Tests the Disabled bit of the WhyNotReady mask; any other not-ready reason does
				// not invalidate the cast.
				if((m_ability.WhyNotReady & GenericAbility.NotReadyMask(NotReadyValue.Disabled)) != 0)
					return false;
			}

			if (m_targetFaction != null && m_attack != null)
			{
				// The target is the owner, it's always valid
				if (m_targetFaction == m_ownerFaction)
					return base.IsValid();

				if(m_targetFaction.Health.DecisionTreeIsTargetable() && m_attack.AttackData.DecisionTreeIsValidTarget(m_targetFaction, m_ownerFaction, m_attack.AbilityOrigin))
					return base.IsValid();
			}

			if (m_attack == null && m_targetFaction != null)
			{
				if(m_targetFaction.Health.DecisionTreeIsTargetable())
					return base.IsValid();
			}

			return (m_target == null) && base.IsValid();
		}

		public override float GetArrivalDistance()
		{
			return m_ownerAIController.GetAttackArrivalDistance(m_attack, m_targetAIController, IsForced);
		}

		public override bool IsReady()
		{
			// m_ability must be set before this is called.
			if(m_ability.Ready == false)
				return false;

			if (m_attack != null)
			{
				{
					AttackFirearm attackFirearm = m_attack as AttackFirearm;
					if (attackFirearm != null)
						return attackFirearm.IsBaseReady();
				}
				
				return m_attack.IsReady();
			}

            // An ability with no attack is ready as soon as the ability reports Ready.
            return true;
		}

		public override bool GetAsCloseAsPossibleToTarget()
		{
			return false;
		}

		public override string GetDebugName()
		{
			if (m_ability != null)
				return IDisplayNameUtilities.GetName(m_ability);
			else
				return "Invalid Cast";
		}

		public override string GetDebugText()
		{
			// " (E)" marks an empowered cast.
			return "Cast Ability - " + (m_ability != null ? IDisplayNameUtilities.GetName(m_ability) : "None")
				+ (m_empower ? " (E)" : "") + "\n" + base.GetDebugText();
		}

		/// <summary>
		/// Ability for the action
		/// </summary>
		private GenericAbility	m_ability;
		
		private bool			m_empower;
		/// <summary>
		/// Defaults to 1.0, which Reset also restores.
		/// </summary>
		private float			m_shapeAdjust = 1.0f;
		
		private AttackBase		m_attack;
		private AttackBase		m_secondaryAttack;
	}
}
