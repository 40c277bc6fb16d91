/*
 * Something that makes attacks.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public interface IAttacker
    {
    }
}
