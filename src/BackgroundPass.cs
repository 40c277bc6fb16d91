/*
 * Renders this camera into the shared colour target and, when the parallax background has a
 * non-zero blur radius, blurs that target in place with two Gaussian passes. OnPreRender points
 * the camera at RenderTargets.Current.ColorMap. OnPostRender runs a horizontal blit from ColorMap
 * into FDRMap, then a vertical blit back into ColorMap, and finally detaches the target. Start
 * must run first, because it creates the blur material and caches the property IDs that both
 * callbacks use.
 */
using UnityEngine;

public class BackgroundPass : MonoBehaviour
{
	private int m_KernelWidthId = -1;
	private int m_KernelTapId = -1;
	private int m_KernelPixelId = -1;
	private int m_ColorMaskId = -1;
	
	private Camera m_camera;
	private Material m_gaussianBlurMat;
	
	private void Start()
	{
		m_camera = GetComponent<Camera>();
		
		m_KernelWidthId = Shader.PropertyToID("KernelWidth");
		m_KernelTapId = Shader.PropertyToID("KernelTap");
		m_KernelPixelId = Shader.PropertyToID("KernelPixel");
		m_ColorMaskId = Shader.PropertyToID("_ColorMask");
		
		// A 32-entry zero array is set once up front, because Unity fixes a material array's
		// length the first time it is set.
		Vector4[] blankTap = new Vector4[32];
		m_gaussianBlurMat = new Material(Game.ResourceManager.LoadShader("Game/Internal/GaussianBlur"));
		m_gaussianBlurMat.SetVectorArray(m_KernelTapId, blankTap);
		m_gaussianBlurMat.SetFloat(m_ColorMaskId, (float)Game.Graphics.GraphicsPipeline.ColorMask.RGB);
	}
	
	private void OnDestroy()
	{
		if (m_gaussianBlurMat != null)
		{
			Destroy(m_gaussianBlurMat);
			m_gaussianBlurMat = null;
		}
	}
	
	private void OnPreRender()
	{
		m_camera.targetTexture = RenderTargets.Current.ColorMap;
	}
	
	private void OnPostRender()
	{
		if (ParallaxManager.Instance != null && ParallaxManager.Instance._BackgroundBlurRadius != 0)
		{
			int widthFor1080p = (1 + ParallaxManager.Instance._BackgroundBlurRadius * 2); // Based on a 1080p resolution game
			// Example: radius 10 gives width 21; on a 2560-wide screen that is 21 / 1920 * 2560 =
			// 28.
			int pixelToBlur = Mathf.FloorToInt((widthFor1080p / 1920f) * Screen.width); // so the blur radius will adapt to the players resolution and have a similar effect that a result has in 1080p
			// The value is clamped to the range 3 to 127 and then OR-ed with 1 to make it odd, so
			// the 28 above becomes 29.
			int kernelWidth = System.Math.Max(3, System.Math.Min(127, pixelToBlur)) | 0x01; // ensure we are in a valid range of widths and ensure the kernel is odd
			Vector4[] blurUniforms = GaussianBlur.GetUniforms(kernelWidth, true);
			
			m_gaussianBlurMat.SetFloat(m_KernelWidthId, blurUniforms.Length);
			m_gaussianBlurMat.SetVectorArray(m_KernelTapId, blurUniforms);
			
			// One texel step along x gives the horizontal pass; the step along y below gives the
			// vertical pass.
			m_gaussianBlurMat.SetVector(m_KernelPixelId, new Vector4(1f / Screen.width, 0f, 0f, 0f));
			Graphics.Blit(RenderTargets.Current.ColorMap, RenderTargets.Current.FDRMap, m_gaussianBlurMat);
			
			m_gaussianBlurMat.SetVector(m_KernelPixelId, new Vector4(0f, 1f / Screen.height, 0f, 0f));
			Graphics.Blit(RenderTargets.Current.FDRMap, RenderTargets.Current.ColorMap, m_gaussianBlurMat);
		}
		
		// Detaching the target stops this camera from keeping the shared colour map bound after
		// its frame.
		m_camera.targetTexture = null;
	}
}
