/*
 * A bestiary entry: the creature it describes and what the player learns of it.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class BestiaryEntryGameData : GameDataObject
    {
    }
}
