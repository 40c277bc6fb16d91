/*
 * The kinds of equipment.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public enum EquipmentType
    {
    }
}
