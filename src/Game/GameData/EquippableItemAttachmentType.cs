/*
 * Where an equippable item attaches.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public enum EquippableItemAttachmentType
    {
    }
}
