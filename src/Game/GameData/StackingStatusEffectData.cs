/*
 * Stacking status effect data.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class StackingStatusEffectData
    {
    }
}
