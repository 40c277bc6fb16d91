/*
 * A noise texture to bake (NoiseTextureUtility): its name, size and the noise layer of each RGBA channel.
 */
using System;

[Serializable]
public class NoiseTexturePreset
{
    public string name;
    public int size = 256;
    public bool is3D;
    public NoisePreset[] channels = new NoisePreset[4];
}
