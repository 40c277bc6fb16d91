/*
 * Reduces WorleyNoise's ascending array of nearest feature-point distances to the noise value.
 */
public delegate float WorleyDistanceCombinerFunc(float[] distances);
