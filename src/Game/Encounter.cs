/*
 * An encounter: a group of characters spawned together and scaled to the party's level.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Encounter : OnyxBehavior
    {
    }
}
