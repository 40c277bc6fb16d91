/*
 * Global wind settings.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class GlobalWindSettingsGameData : GameDataObject
    {
    }
}
