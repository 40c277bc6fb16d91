/*
 * Why an item cannot be equipped; None when it can, DontCare when the caller does not ask.
 */
using System;

namespace Game.UI
{
    public enum CannotEquipReason
    {
        None,
        DontCare,
        ClassMismatch,
        RestrictedToPlayer,
        SoulboundToOther,
        EquipmentLocked,
        Other,
    }
}
