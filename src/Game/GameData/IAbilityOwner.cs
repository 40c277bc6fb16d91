/*
 * Something that owns abilities.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IAbilityOwner
    {
    }
}
