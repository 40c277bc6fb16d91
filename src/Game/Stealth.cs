/*
 * A character's stealth: whether it is sneaking, and how suspicious the watchers around it are.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Stealth : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
    }
}
