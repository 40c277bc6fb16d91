/*
 * Holds the combat state of an AI that picks and carries out actions: the current and forced
 * actions, an ally's help request, attack targets, and four countdown timers. The timers cover
 * re-evaluating the action, giving up a search, leaving combat while retreating, and shouting to
 * allies. Position, target, radius and line-of-sight queries defer to CurrentAction when one
 * exists, and otherwise fall back to the help request or the owner. The timers count down through
 * their Update methods and read as due at or below zero. After Reset they are all zero, so each
 * reads as due until it is reset.
 */
using System;

using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class PreparingToActParams : AIParams
	{
		public AIController Owner;
		public Action ForcedAction;
		public Action CurrentAction;
		public GameObject RequestHelpOrigin;
		public Faction PreviousAttackTarget;
		public bool IsAttackingParty;
		public bool WaitingToSelectAnAction;
		public Faction ForcedHostileTarget;
		public bool ShouldContinueAttackOnForcedHostileTarget;
		/// <summary>
		/// Each timer below holds the seconds remaining and is decremented without clamping, so it
		/// can go negative.
		/// </summary>
		private float m_actionReevaluationTimer;
		private bool m_isSearchTetherActive;
		private float m_searchTetherTimer;
		private bool m_isRetreating;
		private float m_retreatTimer;
		private float m_shoutToAlliesTimer;

		public PreparingToActParams()
		{
		}

		public override void Reset()
		{
			base.Reset();

			Owner = null;
			ForcedAction = null;
			CurrentAction = null;
			RequestHelpOrigin = null;
			PreviousAttackTarget = null;
			IsAttackingParty = false;
			WaitingToSelectAnAction = false;
			ForcedHostileTarget = null;
			ShouldContinueAttackOnForcedHostileTarget = false;
			m_actionReevaluationTimer = 0f;
			m_isSearchTetherActive = false;
			m_searchTetherTimer = 0f;
			m_isRetreating = false;
			m_retreatTimer = 0f;
			m_shoutToAlliesTimer = 0f;
		}

		/// <summary>
		/// Returns the actions to AIBehaviorManager. The second check stops an action that is both
		/// forced and current from being freed twice. Both references are cleared afterwards so no
		/// freed action stays reachable here.
		/// </summary>
		public void FreeActions()
		{
			if(ForcedAction != null) {
				AIBehaviorManager.FreeAction(ForcedAction);
			}
			if(CurrentAction != null && CurrentAction != ForcedAction) {
				AIBehaviorManager.FreeAction(CurrentAction);
			}

			ForcedAction = null;
			CurrentAction = null;
		}

		/// <summary>
		/// Falls through in order: the current action's target position, then the help requester's
		/// position, then the owner's retreat point, which applies only when the owner is not an
		/// active party member. Otherwise the origin is returned.
		/// </summary>
		public override Vector3 GetPosition()
		{
			if(CurrentAction != null) {
				return CurrentAction.GetTargetPosition();
			}
			else if(RequestHelpOrigin != null) {
				return RequestHelpOrigin.transform.position;
			}
			else if(Owner != null && !PartyManager.Instance.IsActivePartyMember(Owner)) {
				return Owner.RetreatPosition;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Only forwards to the current action; with none, the position is dropped.
		/// </summary>
		public override void SetPosition(Vector3 position)
		{
			if(CurrentAction != null) {
				CurrentAction.SetTargetPosition(position, false);
			}
		}

		public override GameObject GetTargetObject()
		{
			if(CurrentAction != null) {
				return CurrentAction.GetTarget();
			}
			else if(RequestHelpOrigin != null) {
				return RequestHelpOrigin;
			}

			return null;
		}

		public override float GetRadius()
		{
			if(CurrentAction != null) {
				return CurrentAction.GetArrivalDistance();
			}

			// Without an action the radius is a fixed 0.75, plus the owner's and the target's
			// mover radii when present. For example, 0.75 + 0.5 + 0.5 = 1.75.
			float combatRadius = 0.75f;

			if(Owner != null && Owner.Mover != null) {
				combatRadius += Owner.Mover.Radius;
			}

			Mover target = ComponentUtils.GetComponent<Mover>(GetTargetObject());

			if(target) {
				combatRadius += target.Radius;
			}

			return combatRadius;
		}

		public override bool RequiresLOS
		{
			get {
				if(CurrentAction != null) {
					return CurrentAction.RequiresLOS;
				}

				return base.RequiresLOS;
			}
		}

		public override bool InCombat
		{
			get {
				// The AI is out of combat only while retreating with retreat time still left.
				// SetRetreating(false) refills that timer, so a later retreat starts with the full
				// configured time.
				if(m_isRetreating && m_retreatTimer > 0f) {
					return false;
				}

				return true;
			}
		}

		public void UpdateActionReevaluationTimer()
		{
			m_actionReevaluationTimer -= Time.deltaTime;
		}

		public void ResetActionReevaluationTimer()
		{
			m_actionReevaluationTimer = GameData.GlobalGameSettingsGameData.Instance.ActionReevaluationInterval;
		}

		public bool IsTimeToReevaluateAction
		{
			get { return (m_actionReevaluationTimer <= 0f); }
		}

		/// <summary>
		/// Turning the tether off refills its timer from the global setting, so turning it on later
		/// starts a full countdown.
		/// </summary>
		public void SetSearchTetherActive(bool active)
		{
			m_isSearchTetherActive = active;

			if(!active) {
				ResetSearchTetherTimer();
			}
		}

		private void ResetSearchTetherTimer()
		{
			m_searchTetherTimer = GameData.GlobalGameSettingsGameData.Instance.SearchTetherTime;
		}

		public void UpdateSearchTetherTimer(float deltaTime)
		{
			m_searchTetherTimer -= deltaTime;
		}

		public bool IsTimeToGiveUpOnSearch
		{
			get { return (m_searchTetherTimer <= 0f); }
		}

		public bool IsSearchTetherActive
		{
			get { return m_isSearchTetherActive; }
		}

		public void SetRetreating(bool active)
		{
			m_isRetreating = active;

			if(!active) {
				ResetRetreatTimer();
			}
		}

		public void UpdateRetreatTimer(float deltaTime)
		{
			m_retreatTimer -= deltaTime;
		}

		private void ResetRetreatTimer()
		{
			m_retreatTimer = GameData.GlobalGameSettingsGameData.Instance.RetreatOutOfCombatTime;
		}

		public void UpdateShoutToAlliesTimer()
		{
			m_shoutToAlliesTimer -= Time.deltaTime;
		}

		public void ResetShoutToAlliesTimer()
		{
			m_shoutToAlliesTimer = GameData.GlobalGameSettingsGameData.Instance.RequestHelpShoutInterval;
		}

		public bool IsTimeToShoutToAllies
		{
			get { return (m_shoutToAlliesTimer <= 0f); }
		}

		public override string GetDebugText()
		{
			return "Action\n" + ((CurrentAction != null) ? CurrentAction.GetDebugText() : "None") + "\n" + "Attack Party - " + IsAttackingParty + "\n" + ((RequestHelpOrigin != null) ? "\nRequestHelpOrigin - " + RequestHelpOrigin.name : string.Empty) + ((PreviousAttackTarget != null) ? "\nPrevious Attack Target - " + PreviousAttackTarget.name : string.Empty) + ((!IsSearchTetherActive) ? string.Empty : "\nSearch Tether Timer - " + m_searchTetherTimer) + ((ForcedHostileTarget != null) ? "\nForced Hostile Target - " + ForcedHostileTarget.name : string.Empty);
		}
	}
}
