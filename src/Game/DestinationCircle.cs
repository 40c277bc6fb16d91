/*
 * The circle at a move's destination.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class DestinationCircle : MonoBehaviour
    {
    }
}
