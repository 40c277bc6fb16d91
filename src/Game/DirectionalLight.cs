/*
 * The directional light.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class DirectionalLight : MonoBehaviour
    {
    }
}
