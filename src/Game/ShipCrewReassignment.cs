/*
 * Describes moving a crew member into a ship crew slot, optionally tied to a duel event through
 * that event's ID, with Guid.Empty meaning no event. Two reassignments are equal only when slot
 * and event match and both name the very same crew member object. The hash mixes the same three
 * parts, so equal values hash alike.
 */
using System;
using Onyx;
using Game.GameData;
using Game.UI;

namespace Game
{
	public struct ShipCrewReassignment : IEquatable<ShipCrewReassignment>
	{
		/// <summary>
		/// Holds a null crew member, so IsValid is false for it.
		/// </summary>
		public static readonly ShipCrewReassignment Invalid = new ShipCrewReassignment(ShipCrewSlotKey.Invalid, default(ShipCrewMember));

		public ShipCrewSlotKey NewSlot;
		public Guid Event;
		public ShipCrewMember CrewMember;

		public ShipCrewReassignment(ShipCrewSlotKey newSlot, ShipCrewMember crewMember)
		{
			NewSlot = newSlot;
			Event = Guid.Empty;
			CrewMember = crewMember;
		}

		public ShipCrewReassignment(ShipCrewSlotKey newSlot, ShipDuelEventInstance assignEvent, ShipCrewMember crewMember)
		{
			NewSlot = newSlot;
			Event = assignEvent.ID;
			CrewMember = crewMember;
		}

		public bool IsValid { get { return CrewMember != null; } }

		public override bool Equals(object obj)
		{
			return obj is ShipCrewReassignment && Equals((ShipCrewReassignment)obj);
		}

		public override int GetHashCode()
		{
			// A null crew member contributes 0, which matches Equals, where two nulls count as the
			// same member.
			return NewSlot.GetHashCode() + 23 * Event.GetHashCode() + 111 * (CrewMember != null ? CrewMember.GetHashCode() : 0);
		}

		public override string ToString()
		{
			string str = GameDataUtility.GetDebugName(CrewMember) + " -> " + NewSlot.ToString();
			if(Event != Guid.Empty)
			{
				str += " and " + Event.ToString();
			}
			return str;
		}

		#region IEquatable<ShipCrewReassignment> Implementation

		public bool Equals(ShipCrewReassignment other)
		{
			return NewSlot == other.NewSlot && Event == other.Event && ReferenceEquals(CrewMember, other.CrewMember);
		}

		public static bool operator ==(ShipCrewReassignment a, ShipCrewReassignment b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(ShipCrewReassignment a, ShipCrewReassignment b)
		{
			return !a.Equals(b);
		}

		#endregion
	}
}
