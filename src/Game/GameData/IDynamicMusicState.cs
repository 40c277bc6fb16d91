/*
 * A state of the dynamic music.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IDynamicMusicState
    {
    }
}
