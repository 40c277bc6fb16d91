/*
 * Stores a spawn time per effect in seconds, 0.3 by default.
 */
using UnityEngine;

public class VfxData : MonoBehaviour
{
    [Tooltip("Indicate the time in this effect at which a creature should be spawned, in seconds.")]
    public float SpawnTime = 0.3f;
}
