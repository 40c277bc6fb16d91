/*
 * A vendor: its stores and the rates it buys and sells at.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Vendor : OnyxBehavior
    {
    }
}
