/*
 * Scrolls the world map's water label decal at the ocean's primary scroll speed and writes the
 * accumulated offset into the renderer's property block each update. SetMaterialPropertiesCommon
 * sets only the run-aground refraction tiling.
 */
using UnityEngine;

namespace Game
{
	[ExecuteInEditMode]
	public class WorldMapWaterLabelDecal : WorldMapDecal
	{
		[RuntimeInitializeOnLoadMethod]
		static void InitializeShaderIDs()
		{
			s_runAgroundRefractionRepeatShaderId = Shader.PropertyToID("_RunAgroundRefractionRepeat");
			s_animScrollShaderId = Shader.PropertyToID("_AnimScroll");
		}

		float m_oceanScroll;

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			WorldMapRender worldMapRender = WorldMapRender.Instance;

			// The scroll does not advance while no WorldMapRender instance exists.
			if (worldMapRender != null)
			{
				m_oceanScroll += worldMapRender.RenderSettings.OceanScrollSpeed * Time.deltaTime;
				if (m_renderer != null)
				{
					// Reading the block first keeps the other values already set on this renderer.
					m_renderer.GetPropertyBlock(s_propertyBlock);
					s_propertyBlock.SetFloat(s_animScrollShaderId, m_oceanScroll);
					m_renderer.SetPropertyBlock(s_propertyBlock);
				}
			}
		}

		static int s_runAgroundRefractionRepeatShaderId = Shader.PropertyToID("_RunAgroundRefractionRepeat");
		static int s_animScrollShaderId = Shader.PropertyToID("_AnimScroll");

		protected override void SetMaterialPropertiesCommon()
		{
			WorldMapRender worldMapRender = WorldMapRender.Instance;
			WorldMapController map = WorldMapController.Instance;

			SetRepeatVector(s_runAgroundRefractionRepeatShaderId, worldMapRender.RenderSettings.RunAgroundWaterRefractionTileSize);
		}
	}
}
