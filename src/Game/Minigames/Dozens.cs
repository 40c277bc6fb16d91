/*
 * The dice game Dozens.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.Minigames
{
    public class Dozens
    {
    }
}
