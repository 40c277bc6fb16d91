/*
 * Extension method that turns a daily resource type into its abstracted ship supply type,
 * mirroring AbstractedShipSupplyTypeExtender except for Repair.
 */
using Game.UI;
using System;

namespace Game
{
    public static class DailyResourceTypeExtender
    {
        public static Game.GameData.AbstractedShipSupplyType GetShipSupplyType(this Game.GameData.DailyResourceType type)
        {
            switch (type)
            {
                case Game.GameData.DailyResourceType.Drink:
                    return Game.GameData.AbstractedShipSupplyType.Drink;
                case Game.GameData.DailyResourceType.Food:
                    return Game.GameData.AbstractedShipSupplyType.Food;
                // Repair has no namesake and maps to Supply; since the reverse extender throws on
                // Supply, Repair does not round-trip.
                case Game.GameData.DailyResourceType.Repair:
                    return Game.GameData.AbstractedShipSupplyType.Supply;
                case Game.GameData.DailyResourceType.Wages:
                    return Game.GameData.AbstractedShipSupplyType.Wages;
            }

            throw new NotImplementedException();
        }
    }
}
