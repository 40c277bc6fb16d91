/*
 * Immutable pair recording one material replacement, original first; ToString needs both to be
 * non-null.
 */
using UnityEngine;

namespace Game
{
    public struct SwappedMaterial
    {
        public readonly Material Original;
        public readonly Material Replacement;

        public SwappedMaterial(Material original, Material replacement)
        {
            Original = original;
            Replacement = replacement;
        }

        public override string ToString()
        {
            return Original.name + " -> " + Replacement.name;
        }
    }
}
