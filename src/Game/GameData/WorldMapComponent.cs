/*
 * A world map.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class WorldMapComponent : GameDataComponent
    {
    }
}
