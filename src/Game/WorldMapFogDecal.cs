/*
 * Scrolls the world-map fog texture and tiles it across the world map's bounds. The base class
 * calls SetMaterialPropertiesCommon once per shared material, which writes the repeat vector.
 * Every frame, OnyxUpdate advances a static scroll amount shared by all fog decals and passes it
 * to the renderer through the shared property block.
 */
using UnityEngine;

using Onyx;

namespace Game
{
    [ExecuteInEditMode]
    public class WorldMapFogDecal : WorldMapDecal
    {
        private static float    m_scrollAmount = 0.0f;
        private static int      s_lastScrollFrame = -1;
        private static int      s_repeatShaderId = Shader.PropertyToID("_Repeat");
        private static int      s_scrollAmountShaderId = Shader.PropertyToID("_ScrollAmount");

        [RuntimeInitializeOnLoadMethod]
        private static void InitializeShaderIDs()
        {
            s_repeatShaderId = Shader.PropertyToID("_Repeat");
            s_scrollAmountShaderId = Shader.PropertyToID("_ScrollAmount");
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // The frame check lets only the first fog decal updated in a frame advance the shared
            // scroll, so several decals do not scroll several times as fast.
            if (s_lastScrollFrame != Time.frameCount)
            {
                s_lastScrollFrame = Time.frameCount;
                m_scrollAmount += Time.deltaTime * SingletonBehavior<WorldMapRender>.Instance.RenderSettings.FogScrollSpeed;
            }

            if (m_renderer)
            {
                m_renderer.GetPropertyBlock(s_propertyBlock);
                s_propertyBlock.SetFloat(s_scrollAmountShaderId, m_scrollAmount);
                m_renderer.SetPropertyBlock(s_propertyBlock);
            }
        }

        protected override void SetMaterialPropertiesCommon()
        {
            SetRepeatVector( s_repeatShaderId, SingletonBehavior<WorldMapRender>.Instance.RenderSettings.FogTileSize );
        }
    }
}
