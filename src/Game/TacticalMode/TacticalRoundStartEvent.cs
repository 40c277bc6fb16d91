/*
 * Marks the start of each tactical round. On start, it adds one round of effect time and tells the
 * environment that its turn has begun and that time has passed. It removes itself from the queue
 * once the turn is no longer locked. On end, it signals the end of the environment turn and queues
 * the next round start while tactical combat continues, so rounds chain for as long as combat
 * lasts.
 */
using System.Collections;
using UnityEngine;

namespace Game.TacticalMode
{
	public class TacticalRoundStartEvent : TacticalEvent
	{
		public TacticalRoundStartEvent() : base(null) { }

		#region Methods

		public override void OnStart()
		{
			base.OnStart();
			TacticalModeManager.Instance.EffectTime += TacticalModeManager.EffectTimePerRound;
			// Actor is always null here because the constructor passes no actor, so listeners
			// receive null for the environment.
			TacticalModeManager.OnEnvironmentTurnStart.Trigger(Actor);
			TacticalModeManager.OnEnvironmentTimeElapsed.Trigger(Onyx.TimeType.EffectTime, TacticalModeManager.EffectTimePerRound);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// Stays on the queue while the turn is locked and pops on the first update after the
			// lock clears.
			if (!TacticalModeManager.Instance.TurnLocked)
			{
				TacticalModeManager.Instance.PopEvent();
			}
		}

		public override IEnumerator OnEnd()
		{
			TacticalModeManager.OnEnvironmentTurnEnd.Trigger(Actor);

			// if combat is still active, push another round start event
            if (TacticalModeManager.IsInTacticalCombat())
            {
                TacticalModeManager.Instance.PushRoundStart();
            }
			
			// The base spin-down is zero for this event, since it does not override
			// SpinDownDuration.
			IEnumerator baseEnd = base.OnEnd();
			while (baseEnd.MoveNext())
			{
				yield return baseEnd.Current;
			}
		}
		#endregion Methods
	}
}
