/*
 * Scaling of the game by difficulty.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public static class DifficultyScaling
    {
    }
}
