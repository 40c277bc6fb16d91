/*
 * The fog of war over the current map: what the party has seen and what it sees now.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class FogOfWar : OnyxBehavior
    {
    }
}
