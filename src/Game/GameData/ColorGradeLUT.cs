/*
 * A colour grading table for the day/night render: authored as a 2D strip of N slices of N x N
 * texels side by side (width N * N, height N; red along each slice, green up, blue from slice to
 * slice) and converted once, in Initialize, into the N x N x N 3D texture the shaders sample.
 */
using UnityEngine;

namespace Game.GameData
{
    public class ColorGradeLUT : MonoBehaviour
    {
        [Tooltip("The grading table as a strip of N slices of N x N texels (N * N wide, N high).")]
        public Texture2D lookupTexture;

        /// <summary>The table as a 3D texture; null until Initialize has run or without a table.</summary>
        [System.NonSerialized]
        public Texture3D converted3DLut;

        public void Initialize()
        {
            if (lookupTexture == null || lookupTexture.height <= 0 || lookupTexture.width != lookupTexture.height * lookupTexture.height)
            {
                converted3DLut = null;
                return;
            }
            int size = lookupTexture.height;
            Color[] source = lookupTexture.GetPixels();
            Color[] pixels = new Color[size * size * size];
            for (int b = 0; b < size; b++)
            {
                for (int g = 0; g < size; g++)
                {
                    for (int r = 0; r < size; r++)
                    {
                        pixels[(b * size + g) * size + r] = source[g * size * size + b * size + r];
                    }
                }
            }
            converted3DLut = new Texture3D(size, size, size, TextureFormat.RGBA32, false);
            converted3DLut.SetPixels(pixels);
            converted3DLut.Apply();
        }
    }
}
