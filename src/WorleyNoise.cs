/*
 * Computes cellular (Worley) noise by scattering pseudo-random feature points through integer
 * lattice cells and keeping the nearest distances to them. For the cell holding the input and its
 * 26 neighbours, Evaluate seeds an LCG from a hash of the cell index. It draws a point count from
 * a threshold table, then places that many points inside the cell. Each distance, measured with
 * the caller's metric, is merged into a caller-supplied array kept in ascending order. A combiner
 * then reduces that array to the final value. Tiling wraps the cell indices so that the pattern
 * repeats every tileFrequency cells.
 */
using UnityEngine;

public static class WorleyNoise
{
    const uint OFFSET_BASIS = 2166136261u;
    const uint FNV_PRIME = 16777619u;
    
    public static float EuclidianDistanceSqrFunc(Vector3 p1, Vector3 p2)
    {
        return (p1 - p2).sqrMagnitude;
    }

    public static float EuclidianDistanceFunc(Vector3 p1, Vector3 p2)
    {
        // Returns the true distance, so it is not interchangeable with the squared
        // variant above.
        return (p1 - p2).magnitude;
    }

    public static float ManhattanDistanceFunc(Vector3 p1, Vector3 p2)
    {
        return Mathf.Abs(p1.x - p2.x) + Mathf.Abs(p1.y - p2.y) + Mathf.Abs(p1.z - p2.z);
    }

    public static float ChebyshevDistanceFunc(Vector3 p1, Vector3 p2)
    {
        Vector3 d = p1 - p2;
        return Mathf.Max(Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)), Mathf.Abs(d.z));
    }

    public static float CombinerNearest(float[] distances)
    {
        // Because insert keeps the array ascending, index 0 holds the nearest feature-point
        // distance.
        return distances[0];
    }

    /// <summary>
    /// distanceArray is scratch space owned by the caller. Its length sets how many nearest
    /// distances are tracked (F1, F2, and so on), and its contents are overwritten on every call.
    /// The dimensions argument controls how many coordinates of each feature point are randomised.
    /// </summary>
    public static float Evaluate(Vector3 input, int seed, WorleyDistanceFunc distanceFunc, float[] distanceArray, WorleyDistanceCombinerFunc combinerFunc, int dimensions, bool tile, float tileFrequency)
    {
        uint rndVal;
        uint permProb;
        Vector3 randomPoint = Vector3.zero;
        Vector3 permPoint;
        for (int i = 0; i < distanceArray.Length; ++i)
        {
            // Fills the array with a large initial distance, so the first real distances always
            // displace these entries.
            distanceArray[i] = 6666;
        }

        // Floor, not truncation, so negative inputs fall in the correct cell. For example, -0.3
        // lies in cell -1 rather than cell 0.
        int ii = (int)Mathf.Floor(input.x);
        int jj = (int)Mathf.Floor(input.y);
        int kk = (int)Mathf.Floor(input.z);

        int i0, j0, k0;
        // The search covers the 3x3x3 block around the input cell, so nearer points in
        // neighbouring cells are not missed.
        for (int k = -1; k < 2; ++k)
        {
            for (int j = -1; j < 2; ++j)
            {
                for (int i = -1; i < 2; ++i)
                {
                    //Get indexs of current cell.
                    i0 = ii + i;
                    j0 = jj + j;
                    k0 = kk + k;

                    //Init generator with hash of current cell.
                    if (tile)
                    {
                        // In tiling mode each index is wrapped into 0..tileFrequency-1, so cells
                        // tileFrequency apart hash alike. The seed is added to i before wrapping,
                        // and the frequency is truncated to an int.
                        rndVal = lcgRandom(hash((uint)(Modulo(i0 + seed, (int)tileFrequency)), (uint)Modulo(j0, (int)tileFrequency), (uint)Modulo(k0, (int)tileFrequency)));
                    }
                    else
                    {
                        // Without tiling the signed indices are cast to uint, so negative cells
                        // still hash to distinct values.
                        rndVal = lcgRandom(hash((uint)(i0 + seed), (uint)(j0), (uint)(k0)));
                    }

                    //Choose number of permutable points in cell.
                    permProb = probLookup(rndVal);

                    //Choose points in cell then compute distance from start point.
                    for (uint p = 0; p < permProb; ++p)
                    {
                        // Each coordinate comes from a further LCG step scaled into 0..1.
                        // Coordinates beyond the dimensions count stay 0, because randomPoint
                        // starts at zero and is only written when enabled.
                        rndVal = lcgRandom(rndVal);
                        randomPoint.x = rndVal / (float)0xffffffff;

                        if (dimensions > 1)
                        {
                            rndVal = lcgRandom(rndVal);
                            randomPoint.y = rndVal / (float)0xffffffff;
                        }
                        if (dimensions > 2)
                        {
                            rndVal = lcgRandom(rndVal);
                            randomPoint.z = rndVal / (float)0xffffffff;
                        }

                        // The offset inside the cell is added to the cell index, which puts the
                        // feature point in world lattice space.
                        permPoint = new Vector3(randomPoint.x + i0, randomPoint.y + j0, randomPoint.z + k0);

                        //Insert new distance into array.
                        insert(distanceArray, distanceFunc(input, permPoint));
                    }
                }
            }
        }
        return combinerFunc(distanceArray);
    }

    /// <summary>
    /// Always returns a non-negative result. For example, Modulo(-1, 4) = (4 - 1) % 4 = 3 and
    /// Modulo(-4, 4) = 0. When y is zero the error is logged, and the % that follows throws
    /// DivideByZeroException.
    /// </summary>
    static int Modulo(int x, int y)
    {
        if (y == 0)
        {
            Debug.LogError("WorleyNoise::Modulo() - Div by zero!");
        }
        if (x < 0)
        {
            return (y - Mathf.Abs(x) % y) % y;
        }
        else
        {
            return (x % y);
        }
    }

    /// <summary>
    /// Maps a uniform 32-bit value to a feature-point count from 1 to 9 by ascending thresholds.
    /// Larger values give more points.
    /// </summary>
    static uint probLookup(uint value)
    {
        if (value < 393325350u) 
            return 1;
        if (value < 1022645910u) 
            return 2;
        if (value < 1861739990u) 
            return 3;
        if (value < 2700834071u) 
            return 4;
        if (value < 3372109335u) 
            return 5;
        if (value < 3819626178u) 
            return 6;
        if (value < 4075350088u) 
            return 7;
        if (value < 4203212043u) 
            return 8;
        return 9;
    }

    /// <summary>
    /// Sorted insertion that keeps arr ascending and drops its largest entry. It walks from the end
    /// and shifts larger entries up one slot. For example, inserting 2 into [1, 3, 6666] gives [1,
    /// 2, 3].
    /// </summary>
    static void insert(float[] arr, float value)
    {
        float tmp;
        for (int i = arr.Length - 1; i >= 0; --i)
        {
            if (value > arr[i])
            {
                // Stops as soon as a smaller-or-equal entry is found, because everything before it
                // is already smaller.
                break;
            }
            else
            {
                tmp = arr[i];
                arr[i] = value;
                if (i + 1 < arr.Length)
                {
                    // The slot past the end is skipped, so the previous last value falls off the
                    // array.
                    arr[i + 1] = tmp;
                }
            }
        }
    }

    static uint lcgRandom(uint lastValue)
    {
        // The uint multiply wraps at 2^32, so each step stays within 32 bits.
        return (uint)((1103515245u * lastValue + 12345u) % 0x100000000);
    }

    static uint hash(uint i, uint j, uint k)
    {
        // Mixes the three indices in FNV style: XOR in each index, then multiply by the FNV prime.
        return ((((OFFSET_BASIS ^ i) * FNV_PRIME) ^ j) * FNV_PRIME ^ k) * FNV_PRIME;
    }
}
