/*
 * Maps attach points to a character's bones.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationBoneMapper : OnyxBehavior
    {
    }
}
