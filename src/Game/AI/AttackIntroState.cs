/*
 * Wind-up AI state of an attack, from choosing the attack to its hit frame. The first update picks
 * the primary or secondary attack of the current action, shares it through the action parameters,
 * hooks animation events and starts the animation once the owner faces the target; until then
 * Update keeps turning the owner. The hit event applies the attack, sets up recovery and cooldown
 * and finishes the state, while OnExit unhooks events, unlocks the turn and, if interrupted,
 * cancels the animation and starts the cooldown.
 */
using System;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.AI
{
	public class AttackIntroState : AttackBaseState
	{
		public float AnimationTimer { get; private set; }

		protected bool m_hasAttackAnimStarted;
		bool m_hasFiredAutopause;
		protected bool m_reachedHitFrame;
		/// <summary>
		/// True when the current action has a secondary attack, so this attack is one half of a
		/// primary-plus-secondary pair.
		/// </summary>
		bool m_isFullAttack;

		protected bool IsSecondaryAttack
		{
			get {
				AICastIntroComponent castIntroComponent = AIStateData.Component as AICastIntroComponent;
				if(castIntroComponent != null)
				{
					return castIntroComponent.IsSecondaryAttack;
				}
				else
				{
					AIAttackIntroComponent attackIntroComponent = AIStateData.Component as AIAttackIntroComponent;
					if(attackIntroComponent != null)
						return attackIntroComponent.IsSecondaryAttack;
				}
				return false;
			}	
		}

		public override void Reset()
		{
			base.Reset();
			m_hasAttackAnimStarted = false;
			m_hasFiredAutopause = false;
			m_reachedHitFrame = false;
		}

		public override void OnFirstUpdate()
		{
			m_animationController = Owner.GetComponent<AnimationController>();
			m_actionParams = ParentBehavior.AIParams as ActionParams;

			m_attack = GetAttack();
			// Stored in the shared action parameters, where the follow-through state reads it back
			// as the current attack.
			m_actionParams.CurrentAttack = m_attack;
			ActionParams aiParams = ParentBehavior.AIParams as ActionParams;
			if(aiParams != null)
			{
				if(aiParams.CurrentAction != null)
				{
					m_isFullAttack = aiParams.CurrentAction.SecondaryAttack != null;
				}
			}

			if (m_animationController != null)
			{
				m_animationController.OnEventHit += OnEventHit;
				m_animationController.OnEventIncomingAttack += OnEventIncomingAttack;
				m_animationController.OnEventTeleport += OnEventTeleport;
				m_animationController.OnEventVFX += OnEventVFX;
				m_animationController.OnEventClearVFX += OnEventClearVFX;
				m_animationController.OnEventGoVisible += OnEventGoVisible;
				m_animationController.OnEventGoInvisible += OnEventGoInvisible;
			}

			if(m_attack != null)
			{
				// If the owner is not facing the target yet, the animation is left for Update,
				// which starts it once facing.
				if(OwnerAI.IsFacingTarget(m_actionParams.GetPosition()))
				{
					PlayAttackAnimation();
				}
			}
				
			else
			{
				// No attack means nothing to perform, so the action and the state end at once.
				m_actionParams.CurrentAction.IsActionFinished = true;
				m_isStateFinished = true;
			}

			// CASTING action. Shout to nearby allies! (Only occurs if action is shoutable)
			if (m_actionParams.CurrentAction != null)
			{
				bool shoutable = m_actionParams.CurrentAction.GetShouldShoutToAlliesIntermittently();
				if (shoutable)
				{
					OwnerAI.ShoutToAllies(m_actionParams.CurrentAction.GetTarget(), OwnerAI.ShoutRange, false, false, 
						m_actionParams.CurrentAction.GetTargetPosition());
				}

			}

			// Paired with UnlockTurn in OnExit.
			TacticalModeManager.Instance.LockTurn( this );

		}

		public override void OnTimeElapsed(float deltaTime)
		{
			base.OnTimeElapsed( deltaTime );

			if (m_hasAttackAnimStarted)
			{
				AnimationTimer += deltaTime;
				// Fires at most once, 0.25 seconds before the hit time: with a hit time of 1.0 it
				// passes once AnimationTimer reaches 0.75. No pause if this is the owner's desired
				// attack.
				if (!m_hasFiredAutopause && AnimationTimer + 0.25f >= m_attack.GetAnimationHitTime())
				{
					m_hasFiredAutopause = true;

					if (!OwnerAI.GetDesiredAttack (m_actionParams.GetTargetObject ()).Equals (m_attack))
					{
						GameState.AutoPause(AutoPauseOptions.PauseEvent.PartyMemberAboutToCastLongAbility, Owner, Owner, m_attack.AbilityOrigin);
					}
				}
			}
		}

		public override void Update()
		{
			// If the attack's owner no longer matches this state's owner, the action and state
			// end; the rest of Update still runs this frame.
			if(m_attack.Owner != Owner)
			{
				m_actionParams.CurrentAction.IsActionFinished = true;
				m_isStateFinished = true;
			}

			if(m_hasAttackAnimStarted)
			{
				CheckReturnedToIdle();
			}
			else if(OwnerAI.IsFacingTarget( m_actionParams.GetPosition() ))
			{
				PlayAttackAnimation();
			}
			
			OwnerAI.FaceTarget( m_actionParams.GetPosition() );
		}

		public override void UpdateWhenPaused()
		{
			OwnerAI.FaceTarget( m_actionParams.GetPosition() );
		}

		public override void OnExit()
		{
			base.OnExit();

			TacticalModeManager.Instance.UnlockTurn( this );

			if (m_animationController != null)
			{
				m_animationController.OnEventHit -= OnEventHit;  // Call in case of an early interrupt from an outside state.
				m_animationController.OnEventIncomingAttack -= OnEventIncomingAttack;
				m_animationController.OnEventTeleport -= OnEventTeleport;
				m_animationController.OnEventVFX -= OnEventVFX;
				m_animationController.OnEventClearVFX -= OnEventClearVFX;
				m_animationController.OnEventGoVisible -= OnEventGoVisible;
				m_animationController.OnEventGoInvisible -= OnEventGoInvisible;

				// An unfinished state here means an interruption before the hit frame, so the
				// animation is cleared and the action cancelled.
				if(!m_isStateFinished)
				{
					m_animationController.ClearCurrentAnimation();
					m_animationController.CancelAction();
				}
			}

			// An interrupted secondary half of a full attack still enters recovery, since the hit
			// frame that would have done so never ran.
			if (!m_reachedHitFrame && m_isFullAttack && IsSecondaryAttack)
			{
				EnterRecovery();
			}

			// The hit frame begins the cooldown itself, so it is started here only for an
			// interrupted state.
			if (!m_isStateFinished)
			{
				OwnerAI.BeginCooldown(m_actionParams.CurrentAction.DecisionTreeID, m_actionParams.CurrentAction.NodeID);
			}

			if (m_attack != null)
			{
				m_attack.IsFullAttack = false;
				m_attack.Exit();
			}
		}

		/// <summary>
		/// Fraction of the wind-up elapsed: 0.3 s into a 0.6 s hit time gives 0.5; 0 when there is
		/// no attack.
		/// </summary>
		public float GetNormalizedProgress()
		{
			if (m_attack != null)
			{
				return AnimationTimer / m_attack.GetAnimationHitTime();
			}
			else
			{
				return 0f;
			}
		}

		public float GetRemainingTime()
		{
			if (m_attack != null)
			{
				return m_attack.GetAnimationHitTime() - AnimationTimer;
			}
			else
			{
				return 0f;
			}
		}

		public override bool CanBehaviorBeCancelledByUser()
		{
			// attack intro can always be cancelled by user action
			return true;
		}

		#region AnimEvents
		private void OnEventHit(GameObject sender)
		{
			AttackHitFrame();
		}

		private void OnEventIncomingAttack(GameObject sender)
		{
			if(m_attack != null)
				m_attack.IncomingAttackFrame();
		}

		private void OnEventTeleport(GameObject sender)
		{
			TeleportAttack attack = m_attack as TeleportAttack;
			if(attack != null)
				attack.Teleport();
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

		private void OnEventGoVisible(GameObject sender)
		{
			TeleportAttack attack = m_attack as TeleportAttack;
			if(attack != null)
				attack.BecomeVisible();
		}

		private void OnEventGoInvisible(GameObject sender)
		{
			TeleportAttack attack = m_attack as TeleportAttack;
			if(attack != null)
				attack.BecomeInvisible();
		}
		#endregion

		/// <summary>
		/// Runs on the hit animation event. A single attack or a secondary half enters recovery and
		/// ends the action; a primary half only marks the action mid-action so the secondary can
		/// follow. The cooldown starts and the state finishes in each case.
		/// </summary>
		protected virtual void AttackHitFrame()
		{
			m_reachedHitFrame = true;
			bool triggersRecovery = TriggersRecovery();
			if (m_attack != null)
			{
				m_attack.IsFullAttack = m_isFullAttack;
				AdjustAttackTargetLocation();
				m_attack.HitFrame();
				
				if(triggersRecovery)
					EnterRecovery();
			}
			
			if(triggersRecovery)
			{
				m_actionParams.CurrentAction.IsActionFinished = true;
			}
			else
			{
				m_actionParams.CurrentAction.IsMidAction = true;
			}
			// Pauses on cast finish unless this attack is the one the owner would choose anyway
			// for the target.
			if (!OwnerAI.GetDesiredAttack (m_actionParams.GetTargetObject ()).Equals (m_attack))
			{
				GameState.AutoPause(AutoPauseOptions.PauseEvent.PartyMemberCastFinished, Owner, Owner, m_attack.AbilityOrigin);
			}
						
			OwnerAI.BeginCooldown(m_actionParams.CurrentAction.DecisionTreeID, m_actionParams.CurrentAction.NodeID);
			OwnerAI.PerformDesiredAttack(m_actionParams.GetTargetObject());
			m_isStateFinished = true;
		}

		protected virtual void PlayAttackAnimation()
		{
			m_attack.IsFullAttack = m_isFullAttack;

			int animation = GetAttackAnimation();
			
			//Sheathe the enemy's weapon so it doesn't clip with armor anims
			Equipment equipment = Owner.GetComponent<Equipment>();
			if(equipment)
			{
				equipment.SheatheWeapons(false);
			}

			// An index of 0 or less plays no animation and leaves m_hasAttackAnimStarted false,
			// but the attack is still entered below.
			if(animation > 0)
			{
				float animSpeed = m_attack.GetAttackSpeedMultiplier();

				bool bOffhand = CharacterStatsUtility.IsOffhandAttack( Owner, m_attack );

				m_animationController.PlayAnimation(AnimationType.Attack, animation, animSpeed, bOffhand);
				m_animationController.Instant = m_attack.IsCastSpeedInstant();

				PlayCastAudio();

				if( m_attack.IsNormalAttack )
				{
					ChatterManager.Instance.StartSoundSetChatter( ChatterEventType.AttackGrunt, Owner, false );
				}
				
				m_hasAttackAnimStarted = true;
				AnimationTimer = 0f;
				m_animationController.Loop = false;
			}

			GameObject target = m_actionParams.CurrentAction.GetTarget();
			if(target != null)
			{
				m_attack.Enter(target);
			}
			else
			{
				m_attack.Enter(m_actionParams.CurrentAction.GetTargetPosition());
			}
		}

		protected virtual void PlayCastAudio()
		{
			WeaponAudioManager.Instance.PlaySwing( m_attack.WeaponOrigin, Owner );
		}

		protected AttackBase GetAttack()
		{
			AttackBase attackBase = null;
			ActionParams actionParams = ParentBehavior.AIParams as ActionParams;
			if(actionParams != null)
			{
				Action action = actionParams.CurrentAction;
				if(action != null)
				{
					// The secondary attack is used only when this is the secondary intro and the
					// action has one; otherwise the primary.
					if (IsSecondaryAttack && action.SecondaryAttack != null)
					{
						attackBase = action.SecondaryAttack;
					}
					else
					{
						attackBase = action.Attack;
					}
				}
			}
			return attackBase;
		}

		protected int GetAttackAnimation()
		{
			return m_attack.AttackVariation.Index;
		}

		protected bool TriggersRecovery()
		{
			// True for a single attack or the secondary half; false for the primary half of a full
			// attack, whose recovery waits for the secondary.
			return !m_isFullAttack || IsSecondaryAttack;
		}

		protected void EnterRecovery()
		{
			// For a full attack only the half with the longer recovery is entered: recoveries of 2
			// and 1.5 seconds enter the primary's; equal values pick the secondary.
			if (m_isFullAttack)
			{
				Action action = m_actionParams.CurrentAction;
				float attackRecoveryDuration = action.Attack.GetRecoveryDuration();
				if(attackRecoveryDuration > action.SecondaryAttack.GetRecoveryDuration())
					action.Attack.EnterRecovery();
				else
					action.SecondaryAttack.EnterRecovery();
			}
			else
			{
				m_attack.EnterRecovery();
			}
		}

		private void AdjustAttackTargetLocation()
		{
			// compute target location (calculate this one time for the AOE). Might change if the target moves
			if (!m_attack.AttackData.RequiresHitObject)
			{
				AttackAOEGameData aoeData = m_attack.AttackData.GetAttackAOEGameData();
				if (aoeData != null && !aoeData.IsCone && !aoeData.HasForcedTarget)
				{
					Vector3 newTargetLocation;
					bool adjusted = aoeData.GetAdjustedTargetLocation(OwnerAI, m_actionParams.CurrentAction, out newTargetLocation);
					if (adjusted)
					{
						m_attack.OverrideTargetLocation(newTargetLocation);
					}
				}
			}
		}
	}
}
