/*
 * The metric WorleyNoise measures from the input to a feature point with (e.g. WorleyNoise.EuclidianDistanceSqrFunc).
 */
using UnityEngine;

public delegate float WorleyDistanceFunc(Vector3 p1, Vector3 p2);
