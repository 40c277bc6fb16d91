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
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("567d09c1-1e95-4ed3-91c8-221c0113b193");
    }
}
