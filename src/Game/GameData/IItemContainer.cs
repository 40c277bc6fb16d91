/*
 * Something that holds items.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IItemContainer
    {
    }
}
