/*
 * The player's disposition: the points earned on each axis of character.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Disposition
    {
    }
}
