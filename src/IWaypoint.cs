/*
 * A point that characters walk to.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public interface IWaypoint
{
}
