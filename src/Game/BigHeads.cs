/*
 * The big heads cheat.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public static class BigHeads
    {
    }
}
