/*
 * Something that status effects take their context from.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IStatusEffectContextSource
    {
    }
}
