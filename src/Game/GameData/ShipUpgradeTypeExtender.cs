/*
 * Ship upgrade type helpers.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public static class ShipUpgradeTypeExtender
    {
    }
}
