/*
 * The colour slots of a ship's appearance.
 */
using System;

namespace Game
{
    public enum ShipColorType
    {
        Hull,
        SailsMajor,
        SailsMinor,
        ShipName,
    }
}
