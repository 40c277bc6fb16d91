/*
 * A projectile impact trigger.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class ProjectileImpactTrigger : MonoBehaviour
    {
    }
}
