/*
 * Drives a character's animation state: the desired animation, movement speed, reactions and the events the animation fires.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AnimationController : OnyxBehavior
    {
    }
}
