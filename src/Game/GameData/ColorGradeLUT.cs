/*
 * A colour grading table.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class ColorGradeLUT
    {
    }
}
