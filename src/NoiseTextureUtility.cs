/*
 * Bakes procedural noise into Unity textures by sampling a Noise generator once per texel over the
 * unit square or unit cube. The 2D and 3D builders put four independent presets into the RGBA
 * channels. The curl builder puts one three-component curl vector into RGB. Every builder maps the
 * signed noise result into the 0..1 colour range, fills a row-major pixel array, then uploads it
 * with SetPixels and Apply.
 */
using UnityEngine;

public static class NoiseTextureUtility
{
    public static Texture2D CreateCurlNoiseTexture2D(int size, NoisePreset preset)
    {
        // Created with mipmaps, so the Apply call below also regenerates the mip chain from the
        // base level.
        Texture2D texture = new Texture2D(size, size, TextureFormat.RGB24, true);
        texture.name = "GeneratedNoiseTextureCurl";

        // Dividing by size - 1 makes the last texel land exactly on 1.0. For size 256 the step is
        // 1/255, so x = 255 samples at p.x = 1.0.
        float invSize = 1.0f / (size - 1);
        Color[] pixels = new Color[size * size];
        for (int y = 0; y < size; ++y)
        {
            for (int x = 0; x < size; ++x)
            {
                Vector3 p = new Vector3(x * invSize, y * invSize, 0.0f);
                // Sampled with a z of zero, so the curl is taken over the plane slice of the
                // field.
                Vector3 curl = Noise.Curl(preset.type, p, 3, preset.frequency, preset.octaves, preset.lacunarity, preset.persistence, true);
                // The curl magnitude is scaled down by 0.05 before remapping, e.g. a component of
                // 10 becomes 0.5 and then 0.75. Results that still fall outside -1..1 go beyond
                // the 0..1 colour range.
                curl *= 0.05f;
                curl = curl * 0.5f + new Vector3(0.5f, 0.5f, 0.5f);
                // Row-major indexing (x fastest, then y) matches the order SetPixels expects.
                pixels[y * size + x] = new Color(curl.x, curl.y, curl.z);
            }
        }

        // Nothing is on the GPU until Apply runs. SetPixels only writes the CPU-side copy.
        texture.SetPixels(pixels);
        texture.Apply();

        return texture;
    }

    public static Texture2D CreateNoiseTexture2D(int size, NoisePreset preset0, NoisePreset preset1, NoisePreset preset2, NoisePreset preset3)
    {
        Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, true);
        texture.name = "GeneratedNoiseTexture2D";

        // Same edge-inclusive spacing as the curl texture, so texel 0 and texel size - 1 sit at 0
        // and 1.
        float invSize = 1.0f / (size - 1);
        Color[] pixels = new Color[size * size];
        for (int y = 0; y < size; ++y)
        {
            for (int x = 0; x < size; ++x)
            {
                Vector3 p = new Vector3(x * invSize, y * invSize, 0.0f);
                // Each channel reads its own preset, so the four channels are independent noise
                // layers. Only .value is kept, and the derivative part of the sample is discarded.
                float r = Noise.Sum(preset0.type, p, 2, preset0.frequency, preset0.octaves, preset0.lacunarity, preset0.persistence, true).value;
                float g = Noise.Sum(preset1.type, p, 2, preset1.frequency, preset1.octaves, preset1.lacunarity, preset1.persistence, true).value;
                float b = Noise.Sum(preset2.type, p, 2, preset2.frequency, preset2.octaves, preset2.lacunarity, preset2.persistence, true).value;
                float a = Noise.Sum(preset3.type, p, 2, preset3.frequency, preset3.octaves, preset3.lacunarity, preset3.persistence, true).value;
                // Maps the signed range -1..1 to 0..1, e.g. -0.4 becomes 0.3.
                r = r * 0.5f + 0.5f;
                g = g * 0.5f + 0.5f;
                b = b * 0.5f + 0.5f;
                a = a * 0.5f + 0.5f;
                pixels[y * size + x] = new Color(r, g, b, a);
            }
        }

        texture.SetPixels(pixels);
        texture.Apply();

        return texture;
    }

    public static Texture3D CreateNoiseTexture3D(int size, NoisePreset preset0, NoisePreset preset1, NoisePreset preset2, NoisePreset preset3)
    {
        // Memory and time grow with size cubed, so a size of 128 already means about two million
        // texels, each needing four noise evaluations.
        Texture3D texture = new Texture3D(size, size, size, TextureFormat.RGBA32, true);
        texture.name = "GeneratedNoiseTexture3D";

        float invSize = 1.0f / (size - 1);
        Color[] pixels = new Color[size * size * size];
        for (int z = 0; z < size; ++z)
        {
            // Logs once per z slice so that a long 3D bake shows progress in the console.
            Debug.Log("Computing slice " + z + "...");
            for (int y = 0; y < size; ++y)
            {
                for (int x = 0; x < size; ++x)
                {
                    Vector3 p = new Vector3(x * invSize, y * invSize, z * invSize);
                    float r = Noise.Sum(preset0.type, p, 3, preset0.frequency, preset0.octaves, preset0.lacunarity, preset0.persistence, true).value;
                    float g = Noise.Sum(preset1.type, p, 3, preset1.frequency, preset1.octaves, preset1.lacunarity, preset1.persistence, true).value;
                    float b = Noise.Sum(preset2.type, p, 3, preset2.frequency, preset2.octaves, preset2.lacunarity, preset2.persistence, true).value;
                    float a = Noise.Sum(preset3.type, p, 3, preset3.frequency, preset3.octaves, preset3.lacunarity, preset3.persistence, true).value;
                    r = r * 0.5f + 0.5f;
                    g = g * 0.5f + 0.5f;
                    b = b * 0.5f + 0.5f;
                    a = a * 0.5f + 0.5f;
                    // Slice-major layout: all of slice z comes before slice z + 1, matching the
                    // order Texture3D.SetPixels reads.
                    pixels[z * size * size + y * size + x] = new Color(r, g, b, a);
                }
            }
        }

        texture.SetPixels(pixels);
        texture.Apply();

        return texture;
    }
}
