/*
 * The settings of a beam attack.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AttackBeamComponent : GameDataComponent
    {
    }
}
