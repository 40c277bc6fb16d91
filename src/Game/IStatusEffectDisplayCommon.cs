/*
 * What the display of a status effect needs.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IStatusEffectDisplayCommon
    {
    }
}
