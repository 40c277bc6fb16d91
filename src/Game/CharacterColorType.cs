/*
 * The colour slots of a character's appearance: skin, hair, eyes and the major and minor colours of its clothes.
 */
using System;

namespace Game
{
    public enum CharacterColorType
    {
        Skin,
        Skin2,
        Hair,
        Hair2,
        Eye,
        Major,
        Minor,
    }
}
