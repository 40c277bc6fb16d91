/*
 * Chooses an AI character's behaviour: what it does by default and how it prepares to act.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AIBehaviorManager
    {
    }
}
