/*
 * Use of a consumable item's ability. SetAbility chooses the attack: the owner's primary attack
 * when the ability uses the primary or full attack, otherwise the ability's own attack. IsReady
 * depends only on that attack. IsAbilityTriggered and AnimationVariation are caller-managed state
 * that Reset clears.
 */
using System;

using Game.GameData;

using UnityEngine;

namespace Game.AI
{
	public class ConsumeItemAction : Action
	{
		public ConsumeItemAction()
		{
			m_ability = null;
			m_isAbilityTriggered = false;
			m_animationVariation = 0;
		}

		public override GenericAbility 	Ability
		{
			get
			{
				return m_ability;
			}
		}

		public bool IsAbilityTriggered
		{
			get
			{
				return m_isAbilityTriggered;
			}

			set
			{
				m_isAbilityTriggered = value;
			}
		}

		public int AnimationVariation
		{
			get
			{
				return m_animationVariation;
			}

			set
			{
				m_animationVariation = value;
			}
		}

		public override AttackBase Attack
		{
			get
			{
				return m_attack;
			}
		}

		public override ActionType GetActionType()
		{
			return ActionType.ConsumeItem;
		}

		public override void Reset()
		{
			base.Reset();

			m_ability = null;
			m_attack = null;
			m_isAbilityTriggered = false;
			m_animationVariation = 0;
		}

		public override bool	IsReady()
		{
			// Without an attack the action is never ready.
			return m_attack != null && m_attack.IsReady();
		}

		public void SetAbility(GenericAbility ability)
		{
			m_ability = ability;

			if (m_ability != null)
			{
				if (ability.UsePrimaryOrFullAttack)
				{
					// If the controller has no primary attack, m_attack keeps its previous value,
					// which is null after Reset.
					AttackBase attack = m_ownerAIController.GetPrimaryAttack();

					if (attack != null)
						m_attack = attack;
				}
				else
				{
					m_attack = m_ability.Attack;
				}
			}
		}
		
		public override string GetDebugName()
		{
			if (m_ability != null)
				return IDisplayNameUtilities.GetName(m_ability.ConsumableOrigin);
			else
				return "Invalid Consume Item";
		}

		public override string GetDebugText()
		{
			// The item name and the base text are appended only when an ability is set.
			return "Item Ability - " + (m_ability != null ? IDisplayNameUtilities.GetName(m_ability) : "None") + "\nItem " + (m_ability != null ? IDisplayNameUtilities.GetName(m_ability.ConsumableOrigin) + "\n" + base.GetDebugText() : "None");
		}

		// Generic ability
		private GenericAbility m_ability;
		private bool m_isAbilityTriggered;
		private int	m_animationVariation;
		private AttackBase m_attack;
	}
}
