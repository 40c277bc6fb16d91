/*
 * Applies and clears status effects.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public static class StatusEffectApplyClear
    {
    }
}
