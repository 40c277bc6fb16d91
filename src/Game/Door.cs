/*
 * A door: opens, closes and locks, blocking the path while closed.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Door : OCL
    {
    }
}
