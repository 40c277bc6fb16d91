/*
 * An animator state hook with no overrides, so it changes nothing.
 */
namespace Game
{
    using UnityEngine;

    public class GrimoireShowHide : StateMachineBehaviour
    {
    }
}
