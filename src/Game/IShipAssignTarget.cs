/*
 * Something a ship's crew members are assigned to: a job, or a duel event.
 */
using System.Collections.Generic;

namespace Game
{
    public interface IShipAssignTarget
    {
        bool IsRealSlot { get; }
        
        int GetMaxSlots(ShipState state);
        
        void SortCrew(List<ShipCrewMember> crewMembers);
    }
}
