/*
 * Extension method that turns a Drink, Food or Wages ship supply type into the daily resource type
 * of the same name.
 */
using Game.GameData;
using System;

namespace Game
{
    public static class AbstractedShipSupplyTypeExtender
    {
        public static Game.GameData.DailyResourceType GetDailyResourceType(this AbstractedShipSupplyType type)
        {
            switch (type)
            {
                case Game.GameData.AbstractedShipSupplyType.Drink:
                    return Game.GameData.DailyResourceType.Drink;
                case Game.GameData.AbstractedShipSupplyType.Food:
                    return Game.GameData.DailyResourceType.Food;
                case Game.GameData.AbstractedShipSupplyType.Wages:
                    return Game.GameData.DailyResourceType.Wages;
            }

            // Supply, Morale and any other value fall through to here, so callers must pass only
            // the three mapped kinds.
            throw new NotImplementedException();
        }
    }
}
