/*
 * The data of one AI behaviour.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AIBehaviorData : GameDataObject
    {
    }
}
