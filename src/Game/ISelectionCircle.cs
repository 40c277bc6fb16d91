/*
 * Something with a selection circle.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface ISelectionCircle
    {
    }
}
