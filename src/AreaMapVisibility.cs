/*
 * Visibility on the area map.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public class AreaMapVisibility : MonoBehaviour
{
}
