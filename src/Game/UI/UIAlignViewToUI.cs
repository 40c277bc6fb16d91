/*
 * Empty component that also runs in edit mode; it has no state or behavior.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class UIAlignViewToUI : MonoBehaviour
    {
    }
}
