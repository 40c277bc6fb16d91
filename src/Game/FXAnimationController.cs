/*
 * Marks an object whose death is shown by its effects' own animation rather than a body's: loot
 * may be taken from it at once.
 */
using UnityEngine;

namespace Game
{
    public class FXAnimationController : MonoBehaviour
    {
    }
}
