/*
 * Helpers for target types.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public static class TargetTypeUtils
    {
    }
}
