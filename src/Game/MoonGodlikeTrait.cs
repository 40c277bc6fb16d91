/*
 * The moon godlike trait.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class MoonGodlikeTrait : GenericAbility
    {
        /// <summary>Names this type in save files.</summary>
        public static new readonly Guid TypeID = new Guid("185b5a97-f1a4-4f3c-bc37-dc3f2cd041fe");

        public override Guid GetTypeID()
        {
            return TypeID;
        }
    }
}
