/*
 * The resources a ship uses up each day.
 */
using System;

namespace Game.GameData
{
    public enum DailyResourceType
    {
        Food,
        Drink,
        Wages,
        Repair,
    }
}
