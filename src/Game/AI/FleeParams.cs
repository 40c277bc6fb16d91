/*
 * Holds the state a fleeing AI keeps: a guard faction or a waypoint to run to, the enemy and where
 * it was last seen, and flags for three request-help moments (immediately, intermittently, on
 * arrival). The request-help timer is a separate TimerParams that this class only forwards to. It
 * must therefore be assigned before UpdateRequestHelpTimer, ResetRequestHelpTimer or
 * IsTimeToRequestHelp is called, since Reset and the constructor leave it null.
 */
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class FleeParams : AIPositionRadiusParams
	{
		public Waypoint Waypoint;
		public Faction Guard;
		public GameObject Enemy;
		public Vector3 LastSeenEnemyPosition;
		public bool PerformRequestHelpImmediately;
		public bool PerformRequestHelpIntermittently;
		public bool PerformRequestHelpOnArrival;
		public TimerParams RequestHelpTimer;

		public FleeParams()
		{
			Waypoint = null;
			Guard = null;
			Enemy = null;
			LastSeenEnemyPosition = Vector3.zero;
			PerformRequestHelpImmediately = false;
			PerformRequestHelpIntermittently = false;
			PerformRequestHelpOnArrival = false;
			RequestHelpTimer = null;
		}

		public override void Reset()
		{
			base.Reset();
			Waypoint = null;
			Guard = null;
			Enemy = null;
			LastSeenEnemyPosition = Vector3.zero;
			PerformRequestHelpImmediately = false;
			PerformRequestHelpIntermittently = false;
			PerformRequestHelpOnArrival = false;
			RequestHelpTimer = null;
		}

		/// <summary>
		/// A guard takes priority over a waypoint: with both set the guard's object is returned,
		/// and with neither set the result is null.
		/// </summary>
		public override GameObject GetTargetObject()
		{
			if(Guard != null) {
				return Guard.gameObject;
			}
			else if(Waypoint != null) {
				return Waypoint.gameObject;
			}

			return null;
		}

		public void UpdateRequestHelpTimer(float deltaTime)
		{
			RequestHelpTimer.UpdateTimer(deltaTime);
		}

		public void ResetRequestHelpTimer()
		{
			RequestHelpTimer.ResetTimer();
		}

		public bool IsTimeToRequestHelp()
		{
			return RequestHelpTimer.IsTime();
		}

		public override string GetDebugText()
		{
			if(Guard != null) {
				return base.GetDebugText() + "\nGuard - " + Guard.name;
			}
			else if(Waypoint != null) {
				return base.GetDebugText() + "\nWaypoint - " + Waypoint.name;
			}

			return base.GetDebugText();
		}
	}
}
