/*
 * The priority of an AI behaviour.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public enum BehaviorPriority
    {
    }
}
