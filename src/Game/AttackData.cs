/*
 * Holds default riposte and disengagement effect objects in a singleton, so attack code can look
 * them up.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
    /// <summary>
    /// Singleton class for AttackBase to be able to look up effect game data
    /// </summary>
    public class AttackData : SingletonBehavior<AttackData>
    {
        public GameObject DefaultRiposteFx;
        public GameObject DefaultDisengagementFx;
    }
}
