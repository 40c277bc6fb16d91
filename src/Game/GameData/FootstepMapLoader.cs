/*
 * Loads the footstep maps.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class FootstepMapLoader
    {
    }
}
