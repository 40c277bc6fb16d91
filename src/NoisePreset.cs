/*
 * The settings of one layer of fractal noise (Noise.Sum): its kind, the base frequency, how many
 * octaves are summed, how much each octave's frequency grows (lacunarity) and its amplitude shrinks (persistence).
 */
using System;

[Serializable]
public class NoisePreset
{
    public Noise.NoiseType type = Noise.NoiseType.Perlin;
    public float frequency = 4f;
    public int octaves = 1;
    public float lacunarity = 2f;
    public float persistence = 0.5f;
}
