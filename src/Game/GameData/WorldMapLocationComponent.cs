/*
 * A world map location.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class WorldMapLocationComponent : GameDataComponent
    {
    }
}
