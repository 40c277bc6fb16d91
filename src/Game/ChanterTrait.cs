/*
 * The chanter's trait: the chants the character knows and the one it sings.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class ChanterTrait : GenericAbility
    {
    }
}
