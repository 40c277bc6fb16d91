/*
 * Something that can be examined.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Examinable : OnyxBehavior
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("8576fd8e-35c8-4dd0-be2d-61fded7286a8");
    }
}
