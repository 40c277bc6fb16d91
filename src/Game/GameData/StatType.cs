/*
 * Stat types.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public enum StatType
    {
    }
}
