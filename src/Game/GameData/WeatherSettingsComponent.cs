/*
 * Weather settings.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class WeatherSettingsComponent : GameDataComponent
    {
    }
}
