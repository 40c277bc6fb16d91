/*
 * Why a ship's cannon cannot fire now; None when it can.
 */
using System;

namespace Game
{
    public enum CannonNotReadyReason
    {
        None,
        NoCannon,
        NoCannoneer,
        InsufficientAmmo,
        Reloading,
        OutOfArc,
    }
}
