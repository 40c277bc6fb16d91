/*
 * Why the party cannot camp (or wait) now; None when it can.
 */
using System;

namespace Game.UI
{
    public enum CannotCampReason
    {
        None,
        InCombat,
        PartyCanSeeEnemy,
        PartyNotGathered,
        NoCampMap,
        NoCampCurrentlyMap,
        NoSupplies,
        NotEnoughCrew,
        Error,
    }
}
