/*
 * Component whose ForceOn flag keeps its GameObject exempt from culling.
 */
using UnityEngine;

public class OnyxOptimization : MonoBehaviour
{
    [Tooltip("If true, cannot be culled through optimizations or graphics options.")]
    public bool ForceOn = false;
}
