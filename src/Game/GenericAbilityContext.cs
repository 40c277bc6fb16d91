/*
 * Context of generic abilities.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public static class GenericAbilityContext
    {
    }
}
