/*
 * Status effect group match params.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class StatusEffectGroupMatchParams
    {
    }
}
