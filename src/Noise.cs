/*
 * Lattice noise with analytic derivatives, for baking noise textures: value noise (a random value at
 * each lattice point) and Perlin gradient noise (a random gradient at each lattice point), both
 * blended with the quintic fade 6t^5 - 15t^4 + 10t^3 and ranging about -1..1, and Worley (cellular)
 * noise through WorleyNoise. Points are sampled in 2 or 3 dimensions; with tiling the lattice wraps
 * every (rounded) frequency cells so the unit square or cube repeats seamlessly.
 */
using UnityEngine;

public static class Noise
{
    public enum NoiseType
    {
        Value,
        Perlin,
        Worley,
    }

    private const int HashMask = 255;
    private static readonly int[] s_hash = BuildHash();

    private static readonly Vector3[] s_gradients =
    {
        new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(1f, -1f, 0f), new Vector3(-1f, -1f, 0f),
        new Vector3(1f, 0f, 1f), new Vector3(-1f, 0f, 1f), new Vector3(1f, 0f, -1f), new Vector3(-1f, 0f, -1f),
        new Vector3(0f, 1f, 1f), new Vector3(0f, -1f, 1f), new Vector3(0f, 1f, -1f), new Vector3(0f, -1f, -1f),
        new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(0f, -1f, 1f), new Vector3(0f, -1f, -1f),
    };

    /// <summary>A fixed permutation of 0..255 (the same every run), stored twice to index without wrapping.</summary>
    private static int[] BuildHash()
    {
        int[] perm = new int[256];
        for (int i = 0; i < 256; i++)
        {
            perm[i] = i;
        }
        System.Random random = new System.Random(1234);
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int t = perm[i]; perm[i] = perm[j]; perm[j] = t;
        }
        int[] hash = new int[512];
        for (int i = 0; i < 512; i++)
        {
            hash[i] = perm[i & HashMask];
        }
        return hash;
    }

    /// <summary>One octave at the given frequency; the derivative is with respect to the point.</summary>
    private static NoiseSample Sample(NoiseType type, Vector3 point, int dimensions, float frequency, bool tile)
    {
        if (dimensions < 3)
        {
            point.z = 0f;
        }
        int period = tile ? Mathf.Max(1, Mathf.RoundToInt(frequency)) : 0;
        if (type == NoiseType.Worley)
        {
            float value = WorleyNoise.Evaluate(point * frequency, 0, WorleyNoise.EuclidianDistanceFunc, new float[1], WorleyNoise.CombinerNearest, dimensions, tile, period);
            return new NoiseSample { value = value * 2f - 1f };
        }
        Vector3 p = point * frequency;
        int ix = Mathf.FloorToInt(p.x), iy = Mathf.FloorToInt(p.y), iz = Mathf.FloorToInt(p.z);
        Vector3 t = new Vector3(p.x - ix, p.y - iy, p.z - iz);
        Vector3 s = new Vector3(Fade(t.x), Fade(t.y), Fade(t.z));
        Vector3 ds = new Vector3(FadeDerivative(t.x), FadeDerivative(t.y), FadeDerivative(t.z));
        NoiseSample result = new NoiseSample();
        for (int corner = 0; corner < 8; corner++)
        {
            int cx = corner & 1, cy = (corner >> 1) & 1, cz = (corner >> 2) & 1;
            int h = Hash(ix + cx, iy + cy, iz + cz, period);
            float wx = cx == 1 ? s.x : 1f - s.x, wy = cy == 1 ? s.y : 1f - s.y, wz = cz == 1 ? s.z : 1f - s.z;
            Vector3 dw = new Vector3((cx == 1 ? ds.x : -ds.x) * wy * wz, wx * (cy == 1 ? ds.y : -ds.y) * wz, wx * wy * (cz == 1 ? ds.z : -ds.z));
            float w = wx * wy * wz;
            if (type == NoiseType.Value)
            {
                float v = h * (2f / HashMask) - 1f;
                result.value += w * v;
                result.derivative += dw * v;
            }
            else
            {
                Vector3 g = s_gradients[h & 15];
                float v = Vector3.Dot(g, t - new Vector3(cx, cy, cz));
                result.value += w * v;
                result.derivative += dw * v + g * w;
            }
        }
        result.derivative *= frequency;
        if (dimensions < 3)
        {
            result.derivative.z = 0f;
        }
        return result;
    }

    /// <summary>Fractal sum of octaves, each at lacunarity times the previous frequency and persistence times its amplitude, normalised to the first octave's range.</summary>
    public static NoiseSample Sum(NoiseType type, Vector3 point, int dimensions, float frequency, int octaves, float lacunarity, float persistence, bool tile)
    {
        NoiseSample sum = Sample(type, point, dimensions, frequency, tile);
        float amplitude = 1f, range = 1f;
        for (int o = 1; o < octaves; o++)
        {
            frequency *= lacunarity;
            amplitude *= persistence;
            range += amplitude;
            sum += Sample(type, point, dimensions, frequency, tile) * amplitude;
        }
        return sum * (1f / range);
    }

    /// <summary>
    /// Divergence-free noise: in 2 dimensions the rotated gradient of one noise field; in 3 the curl of
    /// a vector field made of three noise fields sampled at offset points.
    /// </summary>
    public static Vector3 Curl(NoiseType type, Vector3 point, int dimensions, float frequency, int octaves, float lacunarity, float persistence, bool tile)
    {
        Vector3 dx = Sum(type, point, dimensions, frequency, octaves, lacunarity, persistence, tile).derivative;
        if (dimensions < 3)
        {
            return new Vector3(dx.y, -dx.x, 0f);
        }
        Vector3 dy = Sum(type, point + new Vector3(31.4f, 15.9f, 26.5f), dimensions, frequency, octaves, lacunarity, persistence, tile).derivative;
        Vector3 dz = Sum(type, point + new Vector3(-27.1f, 82.8f, -18.2f), dimensions, frequency, octaves, lacunarity, persistence, tile).derivative;
        return new Vector3(dz.y - dy.z, dx.z - dz.x, dy.x - dx.y);
    }

    private static int Hash(int x, int y, int z, int period)
    {
        if (period > 0)
        {
            x = ((x % period) + period) % period;
            y = ((y % period) + period) % period;
            z = ((z % period) + period) % period;
        }
        return s_hash[s_hash[s_hash[x & HashMask] + (y & HashMask)] + (z & HashMask)];
    }

    private static float Fade(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    private static float FadeDerivative(float t)
    {
        return 30f * t * t * (t * (t - 2f) + 1f);
    }
}
