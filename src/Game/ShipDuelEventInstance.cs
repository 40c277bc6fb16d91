/*
 * Tracks one running duel event on a ship, built from its game data. Each Update adds progress
 * from the assigned active crew and, once per round at NextTickTime, applies the event's effects.
 * The event counts as dead once Progress reaches TurnsToResolve, and Resolve applies its
 * resolution effects. Clone copies the instance into another ShipState with the same ID and its
 * own crew list. TicksOnTurn and ResolutionEvent let the ship forecast when this event will tick
 * or resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public class ShipDuelEventInstance : IGameDataInstance, IDisplayName, IIcon, IShipAssignTarget, ShipState.IEvent
	{
		/// <summary>
		/// Shared by clones, so copies in other states refer to the same event, as
		/// ShipCrewReassignment does through Event.
		/// </summary>
		public readonly Guid ID;
		public readonly ShipState ParentState;

		public int RoundsAlive;
		public float Progress;
		public readonly ShipDuelEventGameData EventData;
		public ShipDuelTurnKey NextTickTime;

		public LazyOnyxEvent<ShipDuelEventInstance> OnAssignedCrewChanged;

		public ShipDuelEventInstance(ShipState parentState, ShipDuelEventGameData eventType, ShipDuelTurnKey currentTurn)
		{
			ID = Guid.NewGuid();
			ParentState = parentState;
			EventData = eventType;
			RoundsAlive = 0;
			Progress = 0f;

			CrewAssigned = null;
			// The first tick comes one round after creation, on the same turn within that round.
			NextTickTime = new ShipDuelTurnKey(parentState.ParticipantType, currentTurn.Round+1, currentTurn.Turn);
		}

		public ShipDuelEventInstance(ShipState parentState, ShipDuelEventInstance other)
		{
			ID = other.ID;
			ParentState = parentState;
			EventData = other.EventData;
			RoundsAlive = other.RoundsAlive;
			Progress = other.Progress;

			NextTickTime = other.NextTickTime;
			OverboardCrewMember = other.OverboardCrewMember;

			if(other.CrewAssigned != null)
			{
				// A new list with the same members, so assigning crew on the clone leaves the
				// source unchanged.
				CrewAssigned = new List<ShipCrewMember>(other.CrewAssigned);
			}
			else
			{
				CrewAssigned = null;
			}
		}

		public List<ShipCrewMember> CrewAssigned { get; set; }
		public ShipCrewMember OverboardCrewMember { get; set; }

		public bool IsDead
		{
			get
			{
				// Progress counts man-turns, so TurnsToResolve is the total work needed.
				return Progress >= EventData.TurnsToResolve;
			}
		}

		/// <summary>
		/// Example: TurnsToResolve 6, Progress 2 and two active crew with no boatswain give 4 / 2 =
		/// 2 turns past the current one.
		/// </summary>
		public ShipDuelTurnKey ExpectedResolutionTurn
		{
			get
			{
				// How long left does this event want?
				float remainingManTurns = GetRemainingManTurns();
				// How many turns will it take to finish this event, given the people currently assigned to it?
				float realTurnsTillFinished = remainingManTurns / GetProgressPerTurn(true);
				// What turn does that put us on?
				ShipDuelTurnKey turnKey = ParentState.ParentState.CurrentTurn.Advance(ParentState, Mathf.CeilToInt(realTurnsTillFinished));
				// The key is set to this event's ship regardless of what Advance returned.
				turnKey.Participant = ParentState.ParticipantType;
				return turnKey;
			}
		}

		public GameDataObject GetGameData()
		{
			return EventData;
		}

		public ShipDuelEventInstance Clone(ShipState parentState)
		{
			return new ShipDuelEventInstance(parentState, this);
		}

		/// <summary>
		/// Only the first SailorOverboard effect triggers the roll; the pick is stored, so
		/// FormatOverboardCrewMember and KillManOverboard use the same crew member.
		/// </summary>
		public void Start()
		{
			foreach(ShipDuelEventEffect effect in EventData.Effects)
			{
				if(effect.EventType == ShipDuelEventType.SailorOverboard)
				{
					// Overboard crew members can't be rolled during non-simulated duels, so they are rolled here
					OverboardCrewMember = ParentState.GetRandomCrewMemberToOverboard();
					break;
				}
			}
		}

		/// <summary>
		/// Progress is added before the tick check, so an update that finishes the event skips its
		/// effects that round. Audio plays only outside simulation, so simulated states stay
		/// silent.
		/// </summary>
		public void Update()
		{
			ShipDuelState duelState = ParentState.ParentState;
			float progress = GetProgressPerTurn(true);
			if(progress > 0f)
			{
				if(!duelState.IsSimulating)
				{
					SingletonBehavior<ShipDuelManager>.Instance.PlayAudioEvent( ParentState.ParticipantType, EventData.AudioEventProgress );
				}
				Progress += progress;
			}

			if(!IsDead && duelState.CurrentTurn == NextTickTime)
			{
				if(!duelState.IsSimulating)
				{
					SingletonBehavior<ShipDuelManager>.Instance.PlayAudioEvent(ParentState.ParticipantType, EventData.AudioEventApplied);
				}
				RoundsAlive++;
				// Effects run from last to first.
				for(int i = EventData.Effects.Length - 1; i >= 0; --i)
				{
					EventData.Effects[i].Apply(duelState, ParentState, this);
				}

				// Rescheduled for the same turn next round, so effects fire once per round.
				NextTickTime = new ShipDuelTurnKey(ParentState.ParticipantType, duelState.CurrentTurn.Round + 1, duelState.CurrentTurn.Turn);
			}
		}

		public void Resolve()
		{
			// When an event is resolved, it applies all its resolution effects
			for(int i = EventData.OnResolveEffects.Length - 1; i >= 0; --i)
			{
				EventData.OnResolveEffects[i].Apply(ParentState.ParentState, ParentState, this);
			}
		}

		public void KillManOverboard()
		{
			// Kill the guy who went overboard
			ParentState.KillCrewMember(OverboardCrewMember);

			// This event is resolved now
			Progress = float.MaxValue;
			// Progress is maxed first, so the event already reports IsDead when CheckRemoveEvent
			// runs.
			ParentState.CheckRemoveEvent(this);
		}

		public void NotifyActionTaken(ShipDuelActionType actionType)
		{
			for (int i = EventData.Effects.Length - 1; i >= 0; --i)
			{
				EventData.Effects[i].NotifyActionTaken(actionType, ParentState.ParentState, ParentState, this);
			}
		}

		public bool IsCrewMemberAssigned(ShipCrewMember crewMember)
		{
			return CrewAssigned != null && CrewAssigned.Contains(crewMember);
		}

		public void AssignCrewMember(ShipCrewMember crewMember)
		{
			if (CrewAssigned == null)
			{
				CrewAssigned = new List<ShipCrewMember>();
			}

			// Duplicates are ignored and fire no events; the crew member's own event fires only
			// outside simulation, while OnAssignedCrewChanged always fires.
			if (!CrewAssigned.Contains(crewMember))
			{
				CrewAssigned.Add(crewMember);
				if (!ParentState.ParentState.IsSimulating)
				{
					crewMember.OnEventAssignmentChanged.Trigger(crewMember);
				}
				OnAssignedCrewChanged.Trigger(this);
			}
		}

		public void UnassignCrewMember(ShipCrewMember crewMember)
		{
			// Events fire only when the member was actually in the list.
			if(CrewAssigned != null && CrewAssigned.Remove(crewMember))
			{
				if (!ParentState.ParentState.IsSimulating)
				{
					crewMember.OnEventAssignmentChanged.Trigger(crewMember);
				}
				OnAssignedCrewChanged.Trigger(this);
			}
		}

		public float GetRemainingManTurns()
		{
			return EventData.TurnsToResolve - Progress;
		}

		public float GetCurrentProgress()
		{
			return Mathf.Clamp01(Progress / EventData.TurnsToResolve);
		}

		public float GetProjectedProgress(bool includeBoatswain)
		{
			// The fraction done after one more turn at the current rate, clamped to 0..1.
			return Mathf.Clamp01((Progress + this.GetProgressPerTurn(includeBoatswain)) / EventData.TurnsToResolve);
		}

		/// <summary>
		/// Each assigned crew member that the ship reports as active adds 1. When included and
		/// present, a boatswain in slot 0 scales the sum by their level's multiplier. Example: 3
		/// assigned with 1 inactive gives 2, and a 1.5 multiplier makes 3.
		/// </summary>
		public float GetProgressPerTurn(bool includeBoatswain)
		{
			if(CrewAssigned == null)
			{
				return 0f;
			}

			float progressPerCrew = 1f;
			float totalProgress = 0f;

			foreach(ShipCrewMember crewMember in CrewAssigned)
			{
				if(ParentState.IsCrewMemberActive(crewMember))
				{
					totalProgress += progressPerCrew;
				}
			}

			ShipCrewSlotKey boatswainKey = new ShipCrewSlotKey( ShipCrewJobType.Boatswain, 0 );
			if(includeBoatswain && ParentState.Configuration.HasSlot(boatswainKey))
			{
				ShipCrewMember boatswain = ParentState.GetActiveCrewInSlot(boatswainKey);
				if(boatswain != null)
				{
					totalProgress *= boatswain.GetJobLevel( ShipCrewJobType.Boatswain ).BoatswainEventRateMultiplier;
				}
			}

			return totalProgress;
		}
		public override string ToString()
		{
			return EventData.DebugName;
		}

		public override bool Equals(object obj)
		{
			if(obj is ShipDuelEventInstance)
			{
				ShipDuelEventInstance other = (ShipDuelEventInstance)obj;
				// ID is not compared, so separately created instances with equal rounds, progress,
				// data and crew in any order are equal. The hash uses a subset of these fields,
				// which keeps it consistent with Equals.
				return other.RoundsAlive == RoundsAlive && other.Progress == Progress && other.EventData.Equals(EventData) && IListExtender.NullSafeSequenceEqualIgnoreOrder( other.CrewAssigned, CrewAssigned );
			}

			return false;
		}

		public override int GetHashCode()
		{
			return RoundsAlive + Progress.GetHashCode() * 11 + EventData.GetHashCode() * 17;
		}

		#region Implementation of IShipAssignTarget
		public int GetMaxSlots( ShipState state )
		{
			return EventData.CrewCapacity;
		}

		public bool IsRealSlot { get { return false; } }

		public void SortCrew( List<ShipCrewMember> crewMembers )
		{
			ShipCrewMember.SortCrewByUsefulRankInverted( crewMembers );
		}
		#endregion

		#region Implementation of IDisplayName
		public string GetName( Gender gender )
		{
			return EventData.GetName(gender);
		}
		#endregion

		#region Implementation of IIcon
		public SpriteKey GetSpriteIcon()
		{
			return EventData.GetSpriteIcon();
		}
		#endregion
		
		#region Implementation of ShipState.IEvent
		public bool TicksOnTurn(ShipDuelTurnKey turn)
		{
			// Events without effects never tick.
			return EventData.Effects != null && EventData.Effects.Length > 0 && NextTickTime == turn;
		}
		public string GetTickString()
		{
			return GuiStringTable.Format(GuiStrings.SHIP_ACTION_ON_EVENT_TICK, IDisplayNameUtilities.GetName(this));
		}
		#endregion

		/// <summary>
		/// A forecast entry that ticks on the turn ExpectedResolutionTurn predicts at the moment of
		/// the check, so it moves as crew assignments change.
		/// </summary>
		public struct ResolutionEvent : ShipState.IEvent, IIcon
		{
			public readonly ShipDuelEventInstance EventInstance;

			public ResolutionEvent(ShipDuelEventInstance eventInstance)
			{
				EventInstance = eventInstance;
			}

			#region Implementation of IIcon
			public SpriteKey GetSpriteIcon()
			{
				return EventInstance.GetSpriteIcon();
			}
			#endregion

			#region Implementation of ShipState.IEvent
			public string GetTickString()
			{
				return GuiStringTable.Format(GuiStrings.SHIP_ACTION_ON_EVENT_RESOLUTION, IDisplayNameUtilities.GetName(EventInstance));
			}

			public bool TicksOnTurn(ShipDuelTurnKey turnKey)
			{
				return EventInstance.ExpectedResolutionTurn == turnKey;
			}
			#endregion
		}
	}
}
