/*
 * The effects a camp has on an affliction that survival treats (kept with the affliction's data).
 */
using System;

namespace Game
{
    [Serializable]
    public class CampEffectList
    {
    }
}
