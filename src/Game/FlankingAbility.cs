/*
 * Flanking: attacks on a flanked enemy count as sneak attacks.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class FlankingAbility : GenericAbility
    {
    }
}
