/*
 * Off-mesh links and areas of the nav mesh.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class NavMeshInfo : OnyxBehavior
    {
    }
}
