/*
 * A usable with markers where the party members stand while using it.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public abstract class UsableWithPartyMarkers : Usable
    {
    }
}
