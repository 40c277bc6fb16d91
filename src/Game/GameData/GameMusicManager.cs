/*
 * Plays the game's music.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class GameMusicManager : OnyxBehavior
    {
    }
}
