/*
 * Ship upgrade slot type helpers.
 */
using System;

namespace Game.GameData
{
    public static class ShipUpgradeTypeExtender
    {
        /// <summary>The side of the ship a cannon slot fires to (the duel manager keeps the mapping).</summary>
        public static ShipCombatRelativeBearing GetRelativeBearing(this ShipUpgradeSlotType slotType)
        {
            return ShipDuelManager.GetBearingForSlot(slotType);
        }
    }
}
