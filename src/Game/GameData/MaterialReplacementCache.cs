/*
 * A cache of replaced materials.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class MaterialReplacementCache
    {
    }
}
