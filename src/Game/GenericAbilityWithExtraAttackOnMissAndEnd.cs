/*
 * An ability with an extra attack on a miss and at its end.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class GenericAbilityWithExtraAttackOnMissAndEnd : GenericAbility
    {
    }
}
