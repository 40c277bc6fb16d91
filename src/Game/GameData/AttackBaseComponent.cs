/*
 * The settings shared by every attack, read from the attack's game data.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AttackBaseComponent : GameDataComponent
    {
    }
}
