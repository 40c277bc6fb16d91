/*
 * Component with no behavior of its own that requires Vendor and Inventory components.
 */
using Onyx;
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(Vendor))]
    [RequireComponent(typeof(Inventory))]
    public class PetSacrificer : OnyxBehavior
    {
    }
}
