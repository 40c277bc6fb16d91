/*
 * A trigger repeated attack.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class TriggerRepeatedAttack : OnyxBehavior
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("62761efa-c647-40a8-aa9e-dcae8f0ce677");
    }
}
