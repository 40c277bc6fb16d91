/*
 * The shapes a fog volume can have.
 */
using System;

namespace Game
{
    public enum FogVolumeType
    {
        Sphere,
        Box,
    }
}
