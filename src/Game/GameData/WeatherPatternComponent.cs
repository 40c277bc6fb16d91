/*
 * A weather pattern.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class WeatherPatternComponent : GameDataComponent
    {
    }
}
