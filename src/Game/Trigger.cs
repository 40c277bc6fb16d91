/*
 * A trigger.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Trigger : OnyxBehavior
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("6a7d9933-e3a8-43c2-9129-6e4ba162dd5f");
    }
}
