/*
 * A noise preset.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public class NoisePreset
{
}
