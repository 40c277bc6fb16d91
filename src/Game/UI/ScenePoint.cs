/*
 * A scene point.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public enum ScenePoint
    {
    }
}
