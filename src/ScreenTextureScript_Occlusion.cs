/*
 * Builds an occlusion mask, blurs it and darkens the screen with it. Start creates a fullscreen
 * quad and the stencil, blur and apply materials, sets a replacement shader and subscribes to
 * option reloads. OnPreRender fills the FDR map's color by stencil, then points the camera at it
 * with the color map's depth. OnPostRender optionally downsamples the mask, blurs it horizontally
 * then vertically, and blits it onto the color map at the opacity set in the options.
 */
using Game;
using UnityEngine;

public class ScreenTextureScript_Occlusion : MonoBehaviour
{
	/// <summary>
	/// Pushed as shader globals in every OnPreRender, so inspector edits apply live.
	/// </summary>
	[Range(0, 1f)]
	public float OcclusionOffset;
	/// <summary>
	/// Read only once in Start into m_clearMat, so later changes do not reach the clear color.
	/// </summary>
	[ColorUsage(false)]
	public Color OcclusionColor = Color.white;
	[Range(0, 20f)]
	public float OcclusionFalloff = 1f;

	private Camera m_camera;
	private Shader m_maskSH;
	private Mesh m_screenMesh;
	private Material m_extractMat;
	private Material m_clearMat;
	private Material m_applyOcclusionlMat;
	private Material m_blurHorzMat;
	private Material m_blurVertMat;
	private int m_OcclusionFalloffId = -1;
	private int m_OcclusionOffsetId = -1;
	private int m_KernelWidthId = -1;
	private int m_KernelTapId = -1;
	private int m_KernelPixelId = -1;

	private void Start() {
		m_OcclusionFalloffId = Shader.PropertyToID("_OcclusionFalloff");
		m_OcclusionOffsetId = Shader.PropertyToID("_OcclusionOffset");
		m_KernelWidthId = Shader.PropertyToID("KernelWidth");
		m_KernelTapId = Shader.PropertyToID("KernelTap");
		m_KernelPixelId = Shader.PropertyToID("KernelPixel");

		m_camera = GetComponent<Camera>();

		// Four corners at -1..1 joined by the triangles 0-1-2 and 0-2-3, drawn with the identity
		// matrix.
		m_screenMesh = new Mesh();
		m_screenMesh.name = "Fullscreen";
		Vector3[] verts = new Vector3[4];
		verts[0] = new Vector3(-1.0f, -1.0f, 0); //bl
		verts[1] = new Vector3(1.0f, -1.0f, 0); //br
		verts[2] = new Vector3(1.0f, 1.0f, 0); //tr
		verts[3] = new Vector3(-1.0f, 1.0f, 0); //tl
		m_screenMesh.vertices = verts;

		int[] tris = new int[6] { 0, 1, 2, 0, 2, 3 };
		m_screenMesh.triangles = tris;

		m_extractMat = new Material(ResourceManager.LoadShader("Game/Internal/ExtractStencil"));
		// The stencil test compares (ref & mask) with (stencil & mask); with ref 0, comp 6
		// (NotEqual) passes where the terrain or unit bits are set and paints those pixels black.
		m_extractMat.SetFloat("_StencilRef", 0);
		m_extractMat.SetFloat("_StencilReadMask", 6f); //return terrain (4) or unitmask bits (2)
		m_extractMat.SetFloat("_StencilComp", 6f);

		m_extractMat.SetColor("_Color", new Color(0, 0, 0, 1f));

		m_clearMat = new Material(ResourceManager.LoadShader("Game/Internal/ExtractStencil"));
		m_clearMat.SetFloat("_StencilRef", 0);
		m_clearMat.SetFloat("_StencilReadMask", 6f);
		// Comp 3 (Equal) is the complement, so pixels with neither bit set get the occlusion
		// color.
		m_clearMat.SetFloat("_StencilComp", 3f);
		m_clearMat.SetColor("_Color", new Color(OcclusionColor.r, OcclusionColor.g, OcclusionColor.b, 1f));

		// The first SetVectorArray fixes each material's KernelTap array at 32 entries, so later
		// kernels must fit in 32 taps.
		Vector4[] tapOffsets = new Vector4[32];
		m_blurHorzMat = new Material(ResourceManager.LoadShader("Game/Internal/GaussianBlur"));
		m_blurHorzMat.SetVectorArray("KernelTap", tapOffsets);
		m_blurHorzMat.SetInt("_ColorMask", 14); //r, g, b
		m_blurVertMat = new Material(ResourceManager.LoadShader("Game/Internal/GaussianBlur"));
		m_blurVertMat.SetVectorArray("KernelTap", tapOffsets);
		m_blurVertMat.SetInt("_ColorMask", 14);//r, g, b
		m_applyOcclusionlMat = new Material(ResourceManager.LoadShader("Game/Internal/ApplyOcclusion"));
		m_applyOcclusionlMat.SetFloat("_OcclusionOpacityStrength", GameState.Option.OcclusionOpacity);

		m_maskSH = ResourceManager.LoadShader("Game/Internal/LevelMeshOcclusion");

		if ( (bool)m_maskSH )
		{
			m_camera.SetReplacementShader(m_maskSH, "RenderType");
		}
		else
		{
			Debug.LogError("can't find shader");
		}

		// Paired with the removal in OnDestroy, so the event stops calling into a destroyed
		// component.
		GameState.Option.OptionsReloaded += OnOptionsReloaded;
	}

	private void OnDestroy()
	{
		GameState.Option.OptionsReloaded -= OnOptionsReloaded;
		ResourceManager.DestroyMesh(m_screenMesh);
		ResourceManager.DestroyMaterial(m_extractMat);
		ResourceManager.DestroyMaterial(m_clearMat);
		ResourceManager.DestroyMaterial(m_blurHorzMat);
		ResourceManager.DestroyMaterial(m_blurVertMat);
		ResourceManager.DestroyMaterial(m_applyOcclusionlMat);
	}

	void OnOptionsReloaded(GameMode optionsUpdated)
	{
		m_applyOcclusionlMat.SetFloat("_OcclusionOpacityStrength", GameState.Option.OcclusionOpacity);
	}

	private void OnPreRender() {
		Shader.SetGlobalFloat(m_OcclusionFalloffId, OcclusionFalloff);
		Shader.SetGlobalFloat(m_OcclusionOffsetId, OcclusionOffset);
		RenderTexture screen = RenderTargets.Current.ColorMap;
		RenderTexture occlusion = RenderTargets.Current.FDRMap;

		//render a fullscreen quad to FDR map, using GBuffer depth to reject the sky
		Graphics.SetRenderTarget(occlusion.colorBuffer, screen.depthBuffer);

		m_extractMat.SetPass(0);
		Graphics.DrawMeshNow(m_screenMesh, Matrix4x4.identity);

		m_clearMat.SetPass(0);
		Graphics.DrawMeshNow(m_screenMesh, Matrix4x4.identity);

		//Now render the world, but where there is the buildings stencil, use the FDR buffer depth for z
		m_camera.targetTexture = null;
		m_camera.SetTargetBuffers(RenderTargets.Current.FDRMap.colorBuffer, RenderTargets.Current.ColorMap.depthBuffer);
	}

	private void OnPostRender()
	{
		RenderTexture screen = RenderTargets.Current.ColorMap;
		RenderTexture occlusion = RenderTargets.Current.FDRMap;

		//blur occlusion mask
		RenderTexture occlusionMask = occlusion;
		RenderTexture blurMask;
		// High quality blurs the FDR map in place; otherwise a half-size copy is used, for example
		// 1920x1080 becomes 960x540.
		int downScaleOcclusion = GameRender.OcclusionQualityHigh ? 1 : 2;
		int dWidth, dHeight;
		if (downScaleOcclusion > 1)
		{
			dWidth = occlusion.width / downScaleOcclusion;
			dHeight = occlusion.height / downScaleOcclusion;
			occlusionMask = RenderTexture.GetTemporary(dWidth, dHeight);
			blurMask = RenderTexture.GetTemporary(dWidth, dHeight);

			Graphics.Blit(occlusion, occlusionMask);
		}
		else
		{
			blurMask = RenderTexture.GetTemporary(screen.width, screen.height);
		}
		// Example: a width of 1920 gives floor(9.0) = 9, already odd; a width of 960 gives
		// floor(4.5) = 4, and |1 makes it 5.
		int kernelSize = Mathf.FloorToInt(occlusionMask.width * 0.0046875f) | 1;//force an odd kernel size
		Vector4[] kernelTaps = GaussianBlur.GetUniforms(kernelSize, true);
		m_blurHorzMat.SetFloat(m_KernelWidthId, kernelTaps.Length);
		m_blurVertMat.SetFloat(m_KernelWidthId, kernelTaps.Length);
		m_blurHorzMat.SetVectorArray(m_KernelTapId, kernelTaps);
		m_blurVertMat.SetVectorArray(m_KernelTapId, kernelTaps);
		// One texel step along x for the horizontal pass and along y for the vertical pass, taken
		// from the mask's own size.
		m_blurHorzMat.SetVector(m_KernelPixelId, new Vector4(1f / occlusionMask.width, 0, 0, 0));
		m_blurVertMat.SetVector(m_KernelPixelId, new Vector4(0, 1f / occlusionMask.height, 0, 0));
		// Blurs horizontally into blurMask, then vertically back into occlusionMask, which the
		// apply pass reads.
		Graphics.Blit(occlusionMask, blurMask, m_blurHorzMat);
		Graphics.Blit(blurMask, occlusionMask, m_blurVertMat);

		//having blurred alphas in the "stencil" color mask, we can apply them
		//r, b, a from FDR map
		// _OcclusionOpacityStrength controls the strength of how much to darken the color.
		Graphics.Blit(occlusionMask, screen, m_applyOcclusionlMat);

		// Only the downsampled copy is a temporary; the full-size map came from
		// RenderTargets.Current and is not released here.
		if (downScaleOcclusion > 1)
		{
			RenderTexture.ReleaseTemporary(occlusionMask);
		}
		RenderTexture.ReleaseTemporary(blurMask);
	}
}
