using UnityEngine;

using Onyx;

namespace Game
{
    /// <summary>
    /// Base class for fogs or other decals
    /// used by the world map.
    /// </summary>
    [ExecuteInEditMode]
    public abstract class WorldMapDecal : OnyxBehavior
    {
        protected Renderer  m_renderer;
        protected UITexture m_textureRenderer;

        // These don't change, so we can use a single property block for all instances.
        // This is to save on batching - we don't need to break batching just because we have fog/allegiance decals
        protected static MaterialPropertyBlock s_propertyBlock
        {
            get
            {
                if (s_m_propertyBlock == null)
                {
                    s_m_propertyBlock = new MaterialPropertyBlock();
                }
                return s_m_propertyBlock;
            }
        }
        private static int                      s_propertiesSetShaderId = Shader.PropertyToID("_ShaderPropertiesSet");
        private static MaterialPropertyBlock    s_m_propertyBlock;
        
        [RuntimeInitializeOnLoadMethod]
        private static void StaticInit()
        {
            s_propertiesSetShaderId = Shader.PropertyToID("_ShaderPropertiesSet");
        }

        /// <summary>
        /// Set the shader properties that (would) cause the shader to not batch
        /// with other fogs.
        /// </summary>
        protected abstract void SetMaterialPropertiesCommon();
        
        /// <summary>
        /// Nab our Renderer early
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_renderer = ComponentUtils.GetComponentUnlikely<Renderer>(this);
			m_textureRenderer = ComponentUtils.GetComponentUnlikely<UITexture>(this);

            UpdateMaterialProperties();
        }

        /// <summary>
        /// Just to be sure, we'll update our shader params in OnyxUpdate; the material is only written once.
        /// In editor, this also lets the user change the world-space bounds live
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();     // If this is removed, you MUST make sure OnyxStart is called on this instance.

            UpdateMaterialProperties();
        }

        private void UpdateMaterialProperties()
        {
            Material mat = m_renderer ? m_renderer.sharedMaterial : m_textureRenderer ? m_textureRenderer.material : null;
			if (mat && mat.GetFloat(s_propertiesSetShaderId) == 0)
            {
                SetMaterialPropertiesCommon();
                mat.SetFloat(s_propertiesSetShaderId, 1.0f);
            }
        }

        protected void SetRepeatVector( int shaderId, float tileSize )
        {
            WorldMapController worldMap = SingletonBehavior<WorldMapController>.Instance;

            if (worldMap == null)
            {
                return; // Abort!
            }

            Rect bounds = worldMap.Bounds;

            if ( m_renderer && m_renderer.sharedMaterial )
            {
                m_renderer.sharedMaterial.SetVector( shaderId, new Vector4(bounds.width / tileSize, bounds.height / tileSize) );
            }
			if ( m_textureRenderer && m_textureRenderer.material )
			{
				m_textureRenderer.material.SetVector( shaderId, new Vector4(bounds.width / tileSize, bounds.height / tileSize) );
			}
        }
    }



} // namespace Game
