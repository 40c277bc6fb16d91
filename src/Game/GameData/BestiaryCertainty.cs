/*
 * How well the player knows a creature's value from the bestiary.
 */
using System;

namespace Game.GameData
{
    public enum BestiaryCertainty
    {
        Unknown,
        Estimated,
        Exact,
    }
}
