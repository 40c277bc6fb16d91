/*
 * Renders the world map: the scene's one instance carries the render settings that the world map's fog
 * and ocean decals read each frame; the fog of war only updates its texture while it exists.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game
{
    public class WorldMapRender : SingletonBehavior<WorldMapRender>
    {
        [Tooltip("How the world map's fog and water tile and animate.")]
        public WorldMapRenderSettings RenderSettings;
    }
}
