/*
 * Treats all of a ship's events as one assignment target. Its slots run through each event's crew
 * capacity in list order, so a flat slot index maps to one event.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game
{
	public class ShipDuelAnyEventInstance : Game.IShipAssignTarget
	{
		ShipState m_shipState;

		public ShipDuelAnyEventInstance(ShipState shipState)
		{
			m_shipState = shipState;
		}

		/// <summary>
		/// Example: with capacities 2 and 3, slot 3 leaves 1 after the first event and -2 after the
		/// second, so the second event is returned. Slots past the total give null.
		/// </summary>
		public ShipDuelEventInstance GetEventForSlot(int slot)
		{
			if(m_shipState.ShipEvents != null)
			{
				for(int i = 0, iEnd = m_shipState.ShipEvents.Count; i < iEnd; ++i)
				{
					slot -= m_shipState.ShipEvents[i].EventData.CrewCapacity;
					if(slot < 0)
					{
						return m_shipState.ShipEvents[i];
					}
				}
			}
			return null;
		}

		public int GetMaxSlots( ShipState state )
		{
			int result = 0;
			if(state.ShipEvents != null)
			{
				foreach(ShipDuelEventInstance e in state.ShipEvents)
				{
					result += e.EventData.CrewCapacity;
				}
			}
			return result;
		}

		public bool IsRealSlot { get { return false; } }

		public void SortCrew( List<ShipCrewMember> crewMembers )
		{
			ShipCrewMember.SortCrewByUsefulRankInverted(crewMembers);
		}
	}
}
