/*
 * Something with a gender.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IGender
    {
    }
}
