/*
 * A start point on the world map.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class WorldMapStartPoint : OnyxBehavior
    {
    }
}
