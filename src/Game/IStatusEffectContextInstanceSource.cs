/*
 * An instance source of status effect context.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IStatusEffectContextInstanceSource
    {
    }
}
