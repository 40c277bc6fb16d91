/*
 * Makes a character a ghost.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class Ghost : OnyxBehavior
    {
    }
}
