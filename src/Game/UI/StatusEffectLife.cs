/*
 * Status effect life.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public enum StatusEffectLife
    {
    }
}
