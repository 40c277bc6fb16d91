/*
 * Runs in edit mode with an empty OnEnable.
 */
using UnityEngine;
using Onyx;

namespace Game
{
[ExecuteInEditMode()]
public class WorldMapEditorHookup : MonoBehaviour
{
    void OnEnable()
    {
    }
}
}
