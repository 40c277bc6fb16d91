/*
 * A projectile flying from its launcher to its target, where it hits.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Projectile : OnyxBehavior
    {
    }
}
