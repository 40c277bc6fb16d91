/*
 * Adds two flags to a UI object that has a collider, saying whether hovering it blocks mouse-wheel
 * and click input; both default to true, and the class holds no logic itself.
 */
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Provides options to allow input to go through this UI collider to the game.")]
    [RequireComponent(typeof(Collider))]
    public class UINoClick : MonoBehaviour
    {
        [Tooltip("Should the control eat mousewheel input while hovered?")]
        public bool BlockScrolling = true;
        [Tooltip("Should the control eat mouseclick input while hovered?")]
        public bool BlockClicking = true;
    }
}
