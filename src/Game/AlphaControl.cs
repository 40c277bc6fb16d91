/*
 * Fades an object's renderers in and out.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AlphaControl : OnyxBehavior
    {
    }
}
