/*
 * A party member's records.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class PartyMemberStats : OnyxBehavior
    {
    }
}
