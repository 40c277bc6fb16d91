/*
 * A switch.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Switch : OnyxBehavior
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("34f48c84-a230-4145-9b11-2469f6792594");
    }
}
