/*
 * The ship supplies the player keeps track of. Supply comes first: the duel code walks from Supply up
 * to Count to take every kind of supply the player gives up when surrendering.
 */
using System;

namespace Game.GameData
{
    public enum AbstractedShipSupplyType
    {
        Supply,
        Food,
        Drink,
        Wages,
        Morale,
        Count,
    }
}
