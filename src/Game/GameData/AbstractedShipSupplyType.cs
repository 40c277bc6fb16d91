/*
 * The ship supplies the player keeps track of, and their count.
 */
using System;

namespace Game.GameData
{
    public enum AbstractedShipSupplyType
    {
        Food,
        Drink,
        Supply,
        Wages,
        Morale,
        Count,
    }
}
