/*
 * Something a ship crew member can be assigned to.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IShipAssignTarget
    {
    }
}
