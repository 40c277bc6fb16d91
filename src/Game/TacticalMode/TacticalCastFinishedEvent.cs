/*
 * Represents the turn on which a character's cast completes in tactical combat. On creation, its
 * initiative delay is the current delay plus the attack's cast duration. Once the real attack
 * state is known, SetAttackState corrects the delay by the difference between the cast intro's
 * remaining time and that initial duration. Until then the event is a preview with a near-zero
 * real-time timeout, and in a surprise round its delay is fixed at -1.
 */
using UnityEngine;
using Game.AI;
using Onyx;

namespace Game.TacticalMode
{
	public class TacticalCastFinishedEvent : TacticalEvent
	{
		public readonly bool IsSurpriseRound = false;
		public AttackBaseState AttackState { get; private set; }
		public AttackBase Attack { get; private set; }
		private float m_initiativeDelay = 0.0f;
		private float m_initialAttackTime = 0.0f;

		public TacticalCastFinishedEvent( AttackBase attack, GameObject character, float currentInitiativeDelay, bool isSurpriseRound ) : base( character )
		{
			IsSurpriseRound = isSurpriseRound;
			Attack = attack;
			m_initialAttackTime = attack.AttackData.CastSpeed.Duration;
			m_initiativeDelay = currentInitiativeDelay + m_initialAttackTime;
		}

		public override float SpinUpDuration
		{
			get { return 0.75f; }
		}

		public override float SpinDownDuration
		{
			get { return 0.75f; }
		}

		public override float TimeOutDurationRealTime
		{
			get { return IsPreview ? 0.01f : base.TimeOutDurationRealTime; }
		}

		public override bool IsPreview
		{
			// The event stays a preview until SetAttackState supplies a state.
			get { return AttackState == null; }
		}

		public override float InitiativeDelay
		{
			get { return IsSurpriseRound ? -1f : m_initiativeDelay; }
		}

		// When the state is finalized, get the real initative delay it is waiting on
		// And add it to the initial time on the event
		public void SetAttackState( AttackBaseState attackState )
		{
			AttackState = attackState;
			CastIntroState castIntro = attackState as CastIntroState;
			if ( !IsSurpriseRound )
			{
				if ( castIntro != null)
				{
					TimerValue castIntroStateTimer = castIntro.StateTimer;
					if (!castIntroStateTimer.IsExpired)
					{
						// Example: with a current delay of 2 and a cast duration of 3, the delay
						// starts at 5. If the intro has 1.5 remaining, the adjustment is -1.5,
						// giving 3.5, which equals the current delay plus the actual time
						// remaining. An expired timer or a non-intro state leaves the delay
						// unchanged.
						AdjustInitiativeDelay(castIntro.StateTimer.TimeRemaining - m_initialAttackTime);
					}
				}
			}
		}

		public void AdjustInitiativeDelay(float value)
		{
			m_initiativeDelay = m_initiativeDelay + value;
		}

		public override void OnPreStart()
		{
			base.OnPreStart();
			CameraControl.Instance.FocusOnObject( Actor.gameObject );
		}
	}
}
