/*
 * A ranged attack with a firearm, which must be reloaded after it has fired its shots.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AttackFirearm : AttackRanged
    {
    }
}
