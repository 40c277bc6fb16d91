/*
 * A bundle of AI behaviours.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AIBehaviorBundle
    {
    }
}
