/*
 * One baked light probe's coefficients, kept unscaled by BakedLightProbeData: nine second-order
 * spherical harmonics coefficients for each of red, green and blue (c[rgb * 9 + coefficient]).
 */
using System;
using UnityEngine.Rendering;

namespace Game
{
    [Serializable]
    public class LightProbeCoeff
    {
        public float[] c = new float[27];

        public static explicit operator SphericalHarmonicsL2(LightProbeCoeff coeff)
        {
            SphericalHarmonicsL2 sh = new SphericalHarmonicsL2();
            for (int rgb = 0; rgb < 3; rgb++)
            {
                for (int i = 0; i < 9; i++)
                {
                    sh[rgb, i] = coeff.c[rgb * 9 + i];
                }
            }
            return sh;
        }
    }
}
