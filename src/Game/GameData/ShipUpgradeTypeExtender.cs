/*
 * Ship upgrade slot type helpers: the bearing of a cannon slot, the upgrade kind a slot holds.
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

        /// <summary>The kind of upgrade a slot holds; the four cannon slots all hold cannons.</summary>
        public static ShipUpgradeType GetUpgradeType(this ShipUpgradeSlotType slotType)
        {
            if (slotType.IsCannonSlot())
                return ShipUpgradeType.Cannons;
            ShipUpgradeType type;
            return Enum.TryParse(slotType.ToString(), out type) ? type : ShipUpgradeType.None;
        }

        public static bool IsCannonSlot(this ShipUpgradeSlotType slotType)
        {
            return slotType >= ShipUpgradeSlotType.CannonsFore && slotType <= ShipUpgradeSlotType.CannonsPort;
        }

        public static bool CanAcceptType(this ShipUpgradeSlotType slotType, ShipUpgradeType upgradeType)
        {
            return slotType != ShipUpgradeSlotType.None && slotType.GetUpgradeType() == upgradeType;
        }
    }
}
