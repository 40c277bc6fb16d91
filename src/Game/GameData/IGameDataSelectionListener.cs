/*
 * Listens for game data being selected.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IGameDataSelectionListener
    {
    }
}
