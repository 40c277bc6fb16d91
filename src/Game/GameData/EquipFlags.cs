/*
 * Options for equipping an item: Forced skips the checks on the slot and the item.
 */
using System;

namespace Game.GameData
{
    [Flags]
    public enum EquipFlags
    {
        None = 0,
        Forced = 1,
    }
}
