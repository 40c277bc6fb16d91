/*
 * A tile flipper.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class TileFlipper : OnyxBehavior
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("9928a9b5-5aeb-4031-9148-da97549c03fa");
    }
}
