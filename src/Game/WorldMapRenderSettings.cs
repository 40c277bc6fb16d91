/*
 * World map render settings (an asset): how the world map's fog and ocean decals tile and animate.
 * Tile sizes are in world units; speeds are per second.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game
{
    public class WorldMapRenderSettings : ScriptableObject
    {
        [Header("Fog")]
        public float FogScrollSpeed = 0.01f;
        public float FogTileSize = 64f;

        [Header("Ocean")]
        public float OceanScrollSpeed = 0.01f;
        public float OceanScrollSpeed2 = 0.005f;
        [Tooltip("Seconds per radian of the ocean shimmer's sine.")]
        public float OceanShimmerPeriod = 1f;
        [Tooltip("The shimmer's fade runs through this range as its sine goes from 0 to 1.")]
        public Range1D OceanShimmerRange = new Range1D(0f, 1f);
        [Tooltip("The second ocean layer tiles this many times more finely.")]
        public float OceanSecondaryTileMultiplier = 2f;
        public float ShallowWaterTileSize = 32f;
        public float DeepWaterTileSize = 64f;
        public float StormTileSize = 64f;
        public float RunAgroundWaterTileSize = 32f;
        public float RunAgroundWaterRefractionTileSize = 32f;

        [Header("Water breakup")]
        public float WaterBreakupTileSize = 128f;
        public float WaterBreakupBlurSize = 256f;
        public Texture WaterBreakupTexture1;
        public Texture WaterBreakupTexture2;
    }
}
