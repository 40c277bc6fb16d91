/*
 * The game Orlan's Head.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.Minigames
{
    public class OrlansHead
    {
    }
}
