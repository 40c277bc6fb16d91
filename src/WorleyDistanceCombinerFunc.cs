/*
 * A worley distance combiner.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public class WorleyDistanceCombinerFunc
{
}
