/*
 * Drives the opening of a grapple attack: once the owner faces the target, it plays the attack
 * animation in a loop, starts a timer from the attack's hit time and begins the attack on the
 * target object or position. The loop is released when that timer expires or when the tactical
 * cast-finished event for this state becomes active. The animation's attach-target event then
 * rolls the hit and ends the state. In tactical combat a long cast is registered with
 * TacticalModeManager, either on the first update or later in Update, and OnExit always tells the
 * manager the long cast is over.
 */
using System;
using Onyx;
using Game.GameData;
using Game.TacticalMode;
using UnityEngine;

namespace Game.AI
{
	public class GrappleIntroState : GrappleBaseState
	{
		/// <summary>
		/// Set once PlayAttackAnimation has run; it gates the timer updates and the loop-release
		/// checks.
		/// </summary>
		private bool m_hasAttackAnimStarted;
		/// <summary>
		/// Non-null once SetUpLongCast has run, which stops Update from registering the long cast a
		/// second time.
		/// </summary>
		private TacticalCastFinishedEvent m_castFinishedEvent;
		private TimerValue m_stateTimer = TimerValue.Empty;
		
		public TimerValue StateTimer
		{
			get { return m_stateTimer; }
		}

		public GrappleIntroState()
		{
		}

		public override void Reset()
		{
			m_hasAttackAnimStarted = false;
			m_stateTimer = TimerValue.Empty;

			base.Reset();
		}

		public override void OnFirstUpdate()
		{
			base.OnFirstUpdate();

			// Without an attack there is nothing to play, so the action and the state are finished
			// at once.
			if (m_attack != null)
			{
				bool isFacing = OwnerAI.IsFacingTarget(m_actionParams.GetPosition());

				if (isFacing)
				{
					PlayAttackAnimation();

					m_hasAttackAnimStarted = true;
				}
			}
			else
			{
				m_actionParams.CurrentAction.IsActionFinished = true;
				m_isStateFinished = true;
			}

			if (TacticalModeManager.IsInTacticalCombat(OwnerAI) && IsLongCast)
			{
				SetUpLongCast(false);
			}
			else
			{				
				// Outside long casts the timer is typed as game time, matching the GameTime deltas
				// that Update feeds it.
				m_stateTimer.Type = TimeType.GameTime;			
			}
		}

		private void SetUpLongCast(bool isSurpriseRound)
		{
			// start long cast
			m_castFinishedEvent = TacticalModeManager.Instance.StartLongCast(this, isSurpriseRound);

			// Registers the cast, then passes the turn for NPCs, and for controllable party
			// members when auto-pass is on, and unlocks the turn, so the cast resolves later while
			// others act.
			OwnerAI.PassTurnIfNPC();

			if (PartyManager.IsControllablePartyMember(OwnerAI.PartyMember) && TacticalModeManager.Instance.AutoPassTurns)
			{
				OwnerAI.PassTurn(PassTurnStyle.Forced);
			}

			TacticalModeManager.Instance.UnlockTurn(this);

			m_stateTimer.Type = TimeType.None;
		}

		public override void OnTimeElapsed(float deltaTime)
		{
			base.OnTimeElapsed(deltaTime);

			if (m_hasAttackAnimStarted)
			{
				m_stateTimer.NotifyTimeElapsed(TimeType.EffectTime, deltaTime);

				if (!m_isStateFinished && m_animationController.Loop && m_stateTimer.IsExpired)
				{
					m_animationController.Loop = false;
				}
			}
		}

		public override void Update()
		{
			// Catches tactical combat that starts after the first update; the long cast is then
			// registered with isSurpriseRound set to true.
			if (m_castFinishedEvent == null && TacticalModeManager.IsInTacticalCombat(OwnerAI) && IsLongCast)
			{
				SetUpLongCast(true);
			}

			if (m_hasAttackAnimStarted)
			{
				base.Update();
				m_stateTimer.NotifyTimeElapsed(TimeType.GameTime, Time.deltaTime);

				TacticalCastFinishedEvent currentTacticalEvent = TacticalModeManager.Instance.CurrentEvent as TacticalCastFinishedEvent;

				// True while the manager's current event is an active cast-finished event that
				// belongs to this state.
				bool isInTargetingSuccess = currentTacticalEvent != null && currentTacticalEvent.IsActive && currentTacticalEvent.AttackState == this;
				
				if (m_stateTimer.IsExpired || isInTargetingSuccess)
				{
					if (!m_isStateFinished && m_animationController.Loop)
					{
						m_animationController.Loop = false;
					}
				}
			}
			else
			{
				// Keeps retrying each frame until the owner faces the target position, so the
				// animation may start some frames after the state begins.
				bool isFacing = OwnerAI.IsFacingTarget(m_actionParams.GetPosition());

				if (isFacing)
				{
					PlayAttackAnimation();

					m_hasAttackAnimStarted = true;
				}
			}
			
			OwnerAI.FaceTarget(ParentBehavior.AIParams.GetPosition());
		}

		protected override void OnEventAttachTarget(GameObject sender)
		{
			base.OnEventAttachTarget(sender);

			// The hit roll happens at the animation's attach point, and IsMiss records the result
			// on the shared action params.
			m_actionParams.IsMiss = !((AttackGrapple)m_attack).CheckHit();
			m_isStateFinished = true;
		}

		private void PlayAttackAnimation()
		{
			int attackIndex = m_attack.AttackVariation.Index;
			
			// An index of zero or less plays no animation and starts no timer, yet the attack is
			// still entered on its target below.
			if (attackIndex > 0)
			{
				float animSpeedMultiplier = m_attack.GetAttackSpeedMultiplier();

				m_animationController.PlayAnimation(AnimationType.Attack, attackIndex , animSpeedMultiplier, false);
				// The timer length is the attack's animation hit time, so the loop is released
				// around the moment the hit is due.
				m_stateTimer = new TimerValue(m_attack.GetAnimationHitTime());
				m_animationController.Instant = m_attack.IsCastSpeedInstant();
				m_animationController.Loop = true;

				PlayCastAudio();

				ChatterManager.Instance.StartSoundSetChatter(Game.GameData.ChatterEventType.AttackGrunt, Owner, false);

			}
			
			// play attack fx, we might have a target object, or only a position if we 
			// target the ground
			GameObject target = m_actionParams.CurrentAction.GetTarget();
			if (target != null)
			{
				m_attack.Enter(target);
			}
			else
			{
				m_attack.Enter(m_actionParams.CurrentAction.GetTargetPosition());
			}
		}
		
		private void PlayCastAudio()
		{
			if (m_attack.AbilityOrigin != null)
			{
				m_attack.AbilityOrigin.PlayVocalization();
			}
		}

		public override void OnExit()
		{
			base.OnExit();

			// Runs on every exit, whether or not a long cast was started.
			TacticalModeManager.Instance.FinishLongCast(this);
		}
	}
}
