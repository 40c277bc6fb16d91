/*
 * Something that opens, closes and locks.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class OCL : Usable
    {
    }
}
