/*
 * Something with a status effect origin.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IHasStatusEffectOrigin<T>
    {
    }
}
