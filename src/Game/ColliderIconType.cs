/*
 * The icon shown over a usable object's collider; None shows none.
 */
using System;

namespace Game
{
    public enum ColliderIconType
    {
        None,
    }
}
