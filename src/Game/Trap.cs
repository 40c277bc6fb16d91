/*
 * A trap: hidden until detected, fires its attack at who steps in, and can be disarmed.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Trap : OnyxBehavior
    {
    }
}
