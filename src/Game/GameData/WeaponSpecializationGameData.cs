/*
 * A weapon specialization: the weapon types it covers.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class WeaponSpecializationGameData : GameDataObject
    {
    }
}
