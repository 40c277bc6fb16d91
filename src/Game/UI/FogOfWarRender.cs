/*
 * Renders the fog of war.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class FogOfWarRender : OnyxBehavior
    {
    }
}
