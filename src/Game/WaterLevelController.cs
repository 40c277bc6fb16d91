/*
 * A water level controller.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class WaterLevelController : OnyxBehavior
    {
    }
}
