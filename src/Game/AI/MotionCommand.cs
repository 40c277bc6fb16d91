/*
 * Motion commands.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public static class MotionCommand
    {
    }
}
