/*
 * The visual effect of a beam.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class BeamVfx : MonoBehaviour
    {
    }
}
