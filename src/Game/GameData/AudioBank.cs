/*
 * A character's sounds.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AudioBank : OnyxBehavior
    {
    }
}
