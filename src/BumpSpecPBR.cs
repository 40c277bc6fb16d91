/*
 * Static helpers that set a material's render state from its own properties. The blend mode
 * chooses the render queue, the blend factors, depth write, the colour mask, the alpha reference
 * and one matching keyword. _Tag picks a _TagRef value, and _DoubleSided picks the cull mode and
 * keyword. Property IDs are cached lazily on the first SetupBlendMode call.
 */
using Game;
using UnityEngine;
using UnityEngine.Rendering;

public class BumpSpecPBR
{
	public enum RenderIndex
	{
		ShaderDefault = 0,
		StreamGeo = 1,
	}
	
	public enum ZWrite
	{
		Off = 0,
		On = 1
	}

	public enum Tag
	{
		Dynamics = 0,
		Slog = 1,
		StreamTile = 2
	}

	public enum BlendMode
	{
		Opaque,
		Cutout,
		Transparent,
		Fade
	}

	/// <summary>
	/// The value -1 marks an ID that has not been cached yet; CacheShaderProperties fills all six
	/// at once.
	/// </summary>
	private static int s_BlendModeId = -1;
	private static int s_SrcBlendId = -1;
	private static int s_DstBlendId = -1;
	private static int s_ZWriteId = -1;
	private static int s_ColorMaskId = -1;
	private static int s_AlphaRefId = -1;

	public static void CacheShaderProperties()
	{
		s_BlendModeId = Shader.PropertyToID("_BlendMode");
		s_SrcBlendId = Shader.PropertyToID("_SrcBlend");
		s_DstBlendId = Shader.PropertyToID("_DstBlend");
		s_ZWriteId = Shader.PropertyToID("_ZWrite");
		s_ColorMaskId = Shader.PropertyToID("_ColorMask");
		s_AlphaRefId = Shader.PropertyToID("_AlphaRef");
	}

	public static void SetupBlendMode(Material mat)
	{
		if (s_BlendModeId == -1)
		{
			CacheShaderProperties();
		}

		// Reapplies whatever mode the material already stores in _BlendMode.
		BlendMode oldMode = (BlendMode)mat.GetFloat(s_BlendModeId);
		BumpSpecPBR.SetupBlendMode(mat, oldMode);
	}

	public static void SetupBlendMode(Material mat, BlendMode blendMode)
	{
		if (s_BlendModeId == -1)
		{
			CacheShaderProperties();
		}

		// This is read before any change and only matters for Fade; the method never writes
		// _BlendMode itself.
		BlendMode oldMode = (BlendMode)mat.GetFloat(s_BlendModeId);

		// A value outside the four cases leaves the material unchanged.
		switch (blendMode)
		{
			case BlendMode.Opaque:
				mat.SetOverrideTag("RenderType", "Opaque");
				// A render queue of -1 makes the material use its shader's own queue.
				mat.renderQueue = -1;
				// As UnityEngine.Rendering.BlendMode values, 1 is One and 0 is Zero, so the source
				// replaces the destination.
				mat.SetInt(s_SrcBlendId, 1);
				mat.SetInt(s_DstBlendId, 0);
				mat.SetInt(s_ZWriteId, (int)ZWrite.On);
				mat.SetInt(s_ColorMaskId, (int)Game.Graphics.GraphicsPipeline.ColorMask.All);
				mat.EnableKeyword("_BLENDMODE_OPAQUE");
				mat.DisableKeyword("_BLENDMODE_CUTOUT");
				mat.DisableKeyword("_BLENDMODE_TRANSPARENT");
				mat.DisableKeyword("_BLENDMODE_FADE");
			break;
			case BlendMode.Cutout:
				mat.SetOverrideTag("RenderType", "TransparentCutout");
				mat.renderQueue = -1;
				mat.SetInt(s_SrcBlendId, 1);
				mat.SetInt(s_DstBlendId, 0);
				mat.SetInt(s_ZWriteId, (int)ZWrite.On);
				mat.SetInt(s_ColorMaskId, (int)Game.Graphics.GraphicsPipeline.ColorMask.All);
				mat.SetFloat(s_AlphaRefId, 0.5f);
				mat.DisableKeyword("_BLENDMODE_OPAQUE");
				mat.EnableKeyword("_BLENDMODE_CUTOUT");
				mat.DisableKeyword("_BLENDMODE_TRANSPARENT");
				mat.DisableKeyword("_BLENDMODE_FADE");
			break;
			case BlendMode.Transparent:
				mat.SetOverrideTag("RenderType", "Transparent");
				mat.renderQueue = 3000;
				mat.SetInt(s_SrcBlendId, 1);
				// One with OneMinusSrcAlpha (10) blends premultiplied colour, and depth write is
				// off.
				mat.SetInt(s_DstBlendId, 10);
				mat.SetInt(s_ZWriteId, (int)ZWrite.Off);
				mat.SetInt(s_ColorMaskId, (int)Game.Graphics.GraphicsPipeline.ColorMask.RGB);
				mat.SetFloat(s_AlphaRefId, 1.0f / 255.0f);
				mat.DisableKeyword("_BLENDMODE_OPAQUE");
				mat.DisableKeyword("_BLENDMODE_CUTOUT");
				mat.EnableKeyword("_BLENDMODE_TRANSPARENT");
				mat.DisableKeyword("_BLENDMODE_FADE");
			break;
			case BlendMode.Fade:
				mat.SetOverrideTag("RenderType", "Fade");
				// Example: a material stored as Cutout that is switched to Fade gets queue 3100
				// and alpha reference 0.5; any other stored mode gives 3000 and 1/255.
				mat.renderQueue = 3000 + (oldMode == BlendMode.Cutout ? 100 : 0);
				// SrcAlpha (5) with OneMinusSrcAlpha gives ordinary alpha fading.
				mat.SetInt(s_SrcBlendId, 5);
				mat.SetInt(s_DstBlendId, 10);
				mat.SetInt(s_ZWriteId, (int)ZWrite.Off);
				mat.SetInt(s_ColorMaskId, (int)Game.Graphics.GraphicsPipeline.ColorMask.RGB);
				mat.SetFloat(s_AlphaRefId, (oldMode == BlendMode.Cutout ? 0.5f : (1.0f / 255.0f)));
				mat.DisableKeyword("_BLENDMODE_OPAQUE");
				mat.DisableKeyword("_BLENDMODE_CUTOUT");
				mat.DisableKeyword("_BLENDMODE_TRANSPARENT");
				mat.EnableKeyword("_BLENDMODE_FADE");
			break;
		}
	}

	public static void SetupTag(Material mat)
	{
		// A _Tag value outside the three cases leaves _TagRef unchanged.
		Tag tag = (Tag)mat.GetInt("_Tag");
		switch (tag)
		{
			case Tag.Dynamics:
				mat.SetInt("_TagRef", 2);
			break;
			case Tag.Slog:
				mat.SetInt("_TagRef", 8);
			break;
			case Tag.StreamTile:
				mat.SetInt("_TagRef", 1);
			break;
		}
	}

	public static void SetupDoubleSided(Material mat)
	{
		// Any non-zero _DoubleSided counts as double-sided.
		bool doubleSided = mat.GetFloat("_DoubleSided") != 0;
		if (doubleSided)
		{
			mat.SetInt("_Cull", (int)CullMode.Off);
			mat.EnableKeyword("_DOUBLESIDED");
		}
		else
		{
			mat.SetInt("_Cull", (int)CullMode.Back);
			mat.DisableKeyword("_DOUBLESIDED");
		}
	}
}
