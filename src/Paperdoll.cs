/*
 * Helpers for the paperdoll: the copy of a character shown in the inventory and character sheet.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public static class Paperdoll
{
}
