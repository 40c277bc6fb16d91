/*
 * Holds four effect objects and two offsets, both zero by default, with no logic of its own.
 */
using UnityEngine;

/// <summary>
/// Contains data about a specific beam type regarding their visual effects
/// and where they should be placed
/// </summary>
public class BeamEffectData
{
    public GameObject LoopingBeamVisualEffect;
    public GameObject SourceSustainedVisualEffect;
    public GameObject TargetSustainedVisualEffect;
    public GameObject BeamEmitterVisualEffect;
    public float SourceOffset = 0.0f;
    public float TargetOffset = 0.0f;
}
