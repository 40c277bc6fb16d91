/*
 * Something that has character classes.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IHasCharacterClasses
    {
    }
}
