/*
 * Animates and tiles the world map's ocean decal. Each update advances two scroll offsets and a
 * shimmer phase by frame time, using the shared render settings. It then writes them into the
 * renderer's property block, so only this renderer's instance values change.
 * SetMaterialPropertiesCommon, called through the base class, pushes the tiling repeats for storm,
 * run-aground, shallow and deep water, plus the breakup textures, onto the shared material
 * instead. The shader property IDs are cached in static fields and reused by both paths.
 */
using UnityEngine;

namespace Game
{
	[ExecuteInEditMode]
	public class WorldMapOceanDecal : WorldMapDecal
	{
		/// <summary>
		/// Runs at runtime load and assigns the same IDs that the field initializers below compute,
		/// since PropertyToID gives one ID per property name for a running session.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		static void InitializeShaderIDs()
		{
			s_stormRepeatShaderId = Shader.PropertyToID("_StormRepeat");
			s_runAgroundRepeatShaderId = Shader.PropertyToID("_RunAgroundRepeat");
			s_runAgroundRefractionRepeatShaderId = Shader.PropertyToID("_RunAgroundRefractionRepeat");
			s_shallowRepeatShaderId = Shader.PropertyToID("_ShallowRepeat");
			s_shallowRepeat2ShaderId = Shader.PropertyToID("_ShallowRepeat2");
			s_deepRepeatShaderId = Shader.PropertyToID("_DeepRepeat");
			s_deepRepeat2ShaderId = Shader.PropertyToID("_DeepRepeat2");
			s_animScrollShaderId = Shader.PropertyToID("_AnimScroll");
			s_animScroll2ShaderId = Shader.PropertyToID("_AnimScroll2");
			s_animOffsetFade = Shader.PropertyToID("_AnimOffsetFade");
			s_breakupRepeatShaderId = Shader.PropertyToID("_BreakupRepeat");
			s_breakup1ShaderId = Shader.PropertyToID("_Breakup1");
			s_breakup2ShaderId = Shader.PropertyToID("_Breakup2");
		}

		float m_oceanShimmer;
		float m_oceanScroll;
		float m_oceanScroll2;

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			WorldMapRender worldMapRender = WorldMapRender.Instance;

			m_oceanScroll += worldMapRender.RenderSettings.OceanScrollSpeed * Time.deltaTime;
			m_oceanScroll2 += worldMapRender.RenderSettings.OceanScrollSpeed2 * Time.deltaTime;
			// Dividing by the period makes the phase advance one radian per period seconds, so
			// with a period of 2 s a full sine cycle takes about 12.6 s.
			m_oceanShimmer += Time.deltaTime / worldMapRender.RenderSettings.OceanShimmerPeriod;

			if (m_renderer != null)
			{
				// The block object is reused, so it is first filled with this renderer's current
				// values; otherwise SetPropertyBlock would wipe values set elsewhere or carry over
				// another renderer's values.
				m_renderer.GetPropertyBlock(s_propertyBlock);
				s_propertyBlock.SetFloat(s_animScrollShaderId, m_oceanScroll);
				s_propertyBlock.SetFloat(s_animScroll2ShaderId, m_oceanScroll2);
				// The shimmer sine, which lies in -1..1, is passed to the range's Lerp to pick the
				// offset fade.
				s_propertyBlock.SetFloat(s_animOffsetFade, worldMapRender.RenderSettings.OceanShimmerRange.Lerp(Mathf.Sin(m_oceanShimmer)));
				m_renderer.SetPropertyBlock(s_propertyBlock);
			}
		}

		static int s_stormRepeatShaderId = Shader.PropertyToID("_StormRepeat");
		static int s_runAgroundRepeatShaderId = Shader.PropertyToID("_RunAgroundRepeat");
		static int s_runAgroundRefractionRepeatShaderId = Shader.PropertyToID("_RunAgroundRefractionRepeat");
		static int s_shallowRepeatShaderId = Shader.PropertyToID("_ShallowRepeat");
		static int s_shallowRepeat2ShaderId = Shader.PropertyToID("_ShallowRepeat2");
		static int s_deepRepeatShaderId = Shader.PropertyToID("_DeepRepeat");
		static int s_deepRepeat2ShaderId = Shader.PropertyToID("_DeepRepeat2");
		static int s_animScrollShaderId = Shader.PropertyToID("_AnimScroll");
		static int s_animScroll2ShaderId = Shader.PropertyToID("_AnimScroll2");
		static int s_animOffsetFade = Shader.PropertyToID("_AnimOffsetFade");
		static int s_breakupRepeatShaderId = Shader.PropertyToID("_BreakupRepeat");
		static int s_breakup1ShaderId = Shader.PropertyToID("_Breakup1");
		static int s_breakup2ShaderId = Shader.PropertyToID("_Breakup2");

		protected override void SetMaterialPropertiesCommon()
		{
			WorldMapRender worldMapRender = WorldMapRender.Instance;
			WorldMapController map = WorldMapController.Instance;

			SetRepeatVector(s_stormRepeatShaderId, worldMapRender.RenderSettings.StormTileSize);
			SetRepeatVector(s_runAgroundRepeatShaderId, worldMapRender.RenderSettings.RunAgroundWaterTileSize);
			SetRepeatVector(s_runAgroundRefractionRepeatShaderId, worldMapRender.RenderSettings.RunAgroundWaterRefractionTileSize);

			SetRepeatVector(s_shallowRepeatShaderId, worldMapRender.RenderSettings.ShallowWaterTileSize);
			// The secondary layer tiles at the primary size divided by the multiplier, e.g. a tile
			// size of 40 with a multiplier of 4 gives 10.
			SetRepeatVector(s_shallowRepeat2ShaderId, worldMapRender.RenderSettings.ShallowWaterTileSize / worldMapRender.RenderSettings.OceanSecondaryTileMultiplier);
			SetRepeatVector(s_deepRepeatShaderId, worldMapRender.RenderSettings.DeepWaterTileSize);
			SetRepeatVector(s_deepRepeat2ShaderId, worldMapRender.RenderSettings.DeepWaterTileSize / worldMapRender.RenderSettings.OceanSecondaryTileMultiplier);

			// Breakup repeats are the map bounds divided by the tile and blur sizes, e.g. a
			// 1000-wide map with tile size 250 and blur size 500 gives x = 4 and z = 2. These
			// values and the textures are set on sharedMaterial, so every renderer using that
			// material sees them.
			m_renderer.sharedMaterial.SetVector(s_breakupRepeatShaderId, new Vector4(
				map.Bounds.width / worldMapRender.RenderSettings.WaterBreakupTileSize,
				map.Bounds.height / worldMapRender.RenderSettings.WaterBreakupTileSize,
				map.Bounds.width / worldMapRender.RenderSettings.WaterBreakupBlurSize, 
				map.Bounds.height / worldMapRender.RenderSettings.WaterBreakupBlurSize));

			m_renderer.sharedMaterial.SetTexture(s_breakup1ShaderId, worldMapRender.RenderSettings.WaterBreakupTexture1);
			m_renderer.sharedMaterial.SetTexture(s_breakup2ShaderId, worldMapRender.RenderSettings.WaterBreakupTexture2);
		}
	}
}
