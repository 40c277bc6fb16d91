/*
 * Something hidden that the party can detect.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Detectable : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
    }
}
