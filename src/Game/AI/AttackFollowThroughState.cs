/*
 * Follow-through AI state after an attack. On enter it looks up the owner's animation controller
 * and stats, takes the current attack from the shared action parameters and forwards animation VFX
 * events to that attack. Update finishes once the swing ends and idle resumes, or cuts the swing
 * short when the recovery timer runs out. On exit it unhooks the events, clears the attack's VFX
 * and shows both weapon slots again.
 */
using System;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.AI
{
	public class AttackFollowThroughState : AIState
	{
		private AnimationController m_animController;
		private CharacterStats m_characterStats;
		private AttackBase m_attack;
		private bool m_shouldReturnToIdle;

		/// <summary>
		/// Cached once in the constructor so the same delegate instances added in OnEnter can be
		/// removed in OnExit.
		/// </summary>
		private readonly Action<GameObject, int> m_onEventVfx;
		private readonly Action<GameObject, int> m_onEventClearVfx;

		public AttackFollowThroughState()
		{
			m_onEventVfx = OnEventVFX;
			m_onEventClearVfx = OnEventClearVFX;
		}

		public override void Reset()
		{
			base.Reset();
			m_animController = null;
			m_characterStats = null;
			m_attack = null;
			m_shouldReturnToIdle = false;
		}

		public override void OnEnter()
		{
			m_animController = Owner.GetComponent<AnimationController>();
			m_characterStats = Owner.GetComponent<CharacterStats>();

			ActionParams actionParams = ParentBehavior.AIParams as ActionParams;
			if(actionParams != null)
				m_attack = actionParams.CurrentAttack;		

			if(m_animController != null)
			{
				m_animController.OnEventVFX += m_onEventVfx;
				m_animController.OnEventClearVFX += m_onEventClearVfx;
			}
		}

		public override void OnExit()
		{
			if (m_animController != null)
			{
				m_animController.OnEventVFX -= m_onEventVfx;
				m_animController.OnEventClearVFX -= m_onEventClearVfx;

				if (!m_isStateFinished)
				{
					//This will stop any residual shield block animations by clearing the current one.
					m_animController.CancelAction();
				}
			}
			
			if(m_attack != null)
				m_attack.ClearAllAnimEventVFX();

			Equipment equipment = Owner.GetComponent<Equipment>();
			if (equipment != null)
			{
				equipment.ShowSlot(EquipmentSlot.PrimaryWeapon);
				equipment.ShowSlot(EquipmentSlot.SecondaryWeapon);
			}
		}

		/// <summary>
		/// Order matters: idle after the swing finishes first, then a finished attack clip starts
		/// the wait for idle, and only mid-swing does a recovery timer of 0 or below cancel the
		/// attack and finish at once.
		/// </summary>
		public override void Update()
		{
			if(m_isStateFinished)
				return;

			if(m_shouldReturnToIdle && m_animController.IsPlayingIdleOrFidget)
			{
				m_isStateFinished = true;
			}
			else if(!m_animController.IsPlayingAnimation(AnimationType.Attack, m_attack.AttackVariation))
			{
				m_animController.ClearCurrentAnimation();
				m_shouldReturnToIdle = true;
			}
			else if(m_characterStats && m_characterStats.RecoveryTimer <= 0f)
			{
				m_animController.ClearCurrentAnimation();
				m_animController.PlayTrigger(AnimationController.AnimationTrigger.CancelLastAttack);
				m_isStateFinished = true;
			}
		}

		public override bool CanBehaviorBeCancelledByUser()
		{
			return false;
		}

		private void OnEventVFX(GameObject sender, int index)
		{
			if(m_attack != null)
				m_attack.TriggerAnimEventVFX(index);
		}

		private void OnEventClearVFX(GameObject sender, int index)
		{
			if(m_attack != null)
				m_attack.ClearAnimEventVFX(index);
		}
	}
}
