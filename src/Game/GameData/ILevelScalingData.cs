/*
 * Data that scales with level.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface ILevelScalingData
    {
    }
}
