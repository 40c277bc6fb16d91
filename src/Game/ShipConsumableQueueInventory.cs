/*
 * A ship inventory of consumables used in order.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class ShipConsumableQueueInventory : BaseInventory
    {
    }
}
