/*
 * Adds a blurred glow to the rendered scene after the camera draws. OnPostRender resolves ColorMap
 * and FDRMap, scaled by RGBScale, into a half-size texture and box-downsamples it into five ever
 * smaller levels. It blurs each level horizontally, then vertically, with a Gaussian whose tap
 * count grows from CoverageFirst to CoverageLast, and lets ApplyFDR combine all five levels into
 * ColorMap weighted by Alpha. Temporary textures are taken and released within each frame, and the
 * FDR_GLOW_ENABLED option switches the object on and off.
 */
using Game;
using UnityEngine;

public class FDRGlow : MonoBehaviour
{
    [Range(0.0f, 16f)]
    [Tooltip("Amount to scale RGB by for glow computation")]
    public float RGBScale = 1.0f;

    [Range(0f, 10f)]
    [Tooltip("Percent of screen coverage for first blur")]
    public float CoverageFirst = 0.75f;

    [Range(0f, 10f)]
    [Tooltip("Percent of screen coverage for last blur")]
    public float CoverageLast = 2.00f;

    [Range(0f, 1f)]
    [Tooltip("Amount of glow to apply")]
    public float Alpha = 1.0f;

    private Material m_resolveFDR;
    private Material m_applyFDRMat;
    private Material m_downsampleBox4Mat;
    private Material[] m_gaussianBlurMat;

    /// <summary>
    /// ApplyFDR is fed exactly five levels, so changing this count means changing those texture
    /// bindings too.
    /// </summary>
    private const int k_BlurMips = 5;

    private RenderTexture[] m_mipRT0 = new RenderTexture[k_BlurMips];
    private RenderTexture[] m_mipRT1 = new RenderTexture[k_BlurMips];

    private int m_FDRScaleId = -1;
    private int m_FDRTexId = -1;
    private int m_FDRTex1Id = -1;
    private int m_FDRTex2Id = -1;
    private int m_FDRTex3Id = -1;
    private int m_FDRTex4Id = -1;
    private int m_FDRTex5Id = -1;
    private int m_AlphaId = -1;
    private int m_KernelWidthId = -1;
    private int m_KernelTapId = -1;
    private int m_KernelPixelId = -1;

    private void Start()
    {
        m_gaussianBlurMat = new Material[k_BlurMips];

        // KernelTap starts as a 32-entry array, as Unity fixes a material's array property length
        // at its first assignment.
        Vector4[] emptyUniforms = new Vector4[32];
        for (int i = 0; i < k_BlurMips; ++i)
        {
            m_gaussianBlurMat[i] = new Material(ResourceManager.LoadShader("Game/Internal/GaussianBlur"));
            m_gaussianBlurMat[i].SetVectorArray("KernelTap", emptyUniforms);
        }

        m_resolveFDR = new Material(ResourceManager.LoadShader("Game/Internal/ResolveFDR"));
        m_applyFDRMat = new Material(ResourceManager.LoadShader("Game/Internal/ApplyFDR"));
        m_downsampleBox4Mat = new Material(ResourceManager.LoadShader("Game/Internal/DownsampleBox4"));

        // The handler is subscribed before the object may be deactivated below, so a later options
        // reload can turn it back on; OnDestroy removes it.
        GameState.Option.OptionsReloaded += OnOptionsReloaded;

        bool fdrGlowEnabled = GameState.Option.GetOption(GameOption.BoolOption.FDR_GLOW_ENABLED);
        if (!fdrGlowEnabled)
        {
            gameObject.SetActive(false);
        }

        m_FDRScaleId = Shader.PropertyToID("FDRScale");
        m_FDRTexId = Shader.PropertyToID("FDRTex");
        m_FDRTex1Id = Shader.PropertyToID("FDRTex1");
        m_FDRTex2Id = Shader.PropertyToID("FDRTex2");
        m_FDRTex3Id = Shader.PropertyToID("FDRTex3");
        m_FDRTex4Id = Shader.PropertyToID("FDRTex4");
        m_FDRTex5Id = Shader.PropertyToID("FDRTex5");
        m_AlphaId = Shader.PropertyToID("Alpha");
        m_KernelWidthId = Shader.PropertyToID("KernelWidth");
        m_KernelTapId = Shader.PropertyToID("KernelTap");
        m_KernelPixelId = Shader.PropertyToID("KernelPixel");
    }

    private void OnDestroy()
    {
        GameState.Option.OptionsReloaded -= OnOptionsReloaded;

        if (m_gaussianBlurMat != null)
        {
            for (int i = 0; i < k_BlurMips; ++i)
            {
                if (m_gaussianBlurMat[i] != null) Destroy(m_gaussianBlurMat[i]);
            }
        }
        if (m_resolveFDR != null) Destroy(m_resolveFDR);
        if (m_applyFDRMat != null) Destroy(m_applyFDRMat);
        if (m_downsampleBox4Mat != null) Destroy(m_downsampleBox4Mat);
    }

    private void OnOptionsReloaded(GameMode options)
    {
        bool fdrGlowEnabled = GameState.Option.GetOption(GameOption.BoolOption.FDR_GLOW_ENABLED);
        // Changes the active state only when it differs from the option.
        if (fdrGlowEnabled != gameObject.activeInHierarchy)
        {
            gameObject.SetActive(fdrGlowEnabled);
        }
    }

    private void OnPostRender()
    {
        RenderTexture ssaSource = RenderTargets.Current.ColorMap;
        RenderTexture fdrScene = RenderTargets.Current.FDRMap;

        // Level 0 is half the ColorMap size and each further level halves again; 1920x1080 gives
        // 960x540, 480x270, 240x135, 120x67 and 60x33.
        Vector2i dimensions = new Vector2i(ssaSource.width, ssaSource.height) >> 1;

        // wish there were pass-local resources like this too
        for (int i = 0; i < k_BlurMips; ++i)
        {
            m_mipRT0[i] = RenderTexture.GetTemporary(dimensions.x, dimensions.y, 0, RenderTextureFormat.ARGBHalf);
            m_mipRT0[i].filterMode = FilterMode.Bilinear;
            m_mipRT1[i] = RenderTexture.GetTemporary(dimensions.x, dimensions.y, 0, RenderTextureFormat.ARGBHalf);
            m_mipRT1[i].filterMode = FilterMode.Bilinear;
            dimensions >>= 1;
        }

        m_resolveFDR.SetFloat(m_FDRScaleId, RGBScale);
        m_resolveFDR.SetTexture(m_FDRTexId, fdrScene);

        // Writes the resolved glow source into level 0, which every other level is derived from.
        Graphics.Blit(ssaSource, m_mipRT0[0], m_resolveFDR);

        // generate mip pyramid with bilinear downsamples
        for (int i = 1; i < k_BlurMips; ++i)
        {
            Graphics.Blit(m_mipRT0[i - 1], m_mipRT0[i], m_downsampleBox4Mat);
        }

        // determine mip size percentages
        float coverageMin = Mathf.Max(3, Mathf.Min(127, Mathf.Floor(CoverageFirst / 100.0f * ssaSource.width)));
        float coverageMax = Mathf.Max(3, Mathf.Min(127, Mathf.Floor(CoverageLast / 100.0f * ssaSource.width)));
        float coverageInc = (coverageMax - coverageMin) / (k_BlurMips - 1);

        // blur all levels of the pyramid
        for (int i = 0; i < k_BlurMips; ++i)
        {
            // OR with 1 forces an odd tap count so the kernel has a centre tap: 14, 20, 26, 32 and
            // 38 become 15, 21, 27, 33 and 39.
            int tapCount = Mathf.FloorToInt(coverageMin + coverageInc * i) | 0x1;

            // prepare for a full screen pixel blur
            Vector4[] kernelData = GaussianBlur.GetUniforms(tapCount, true);
            // KernelWidth receives the number of vectors that GaussianBlur.GetUniforms returned.
            m_gaussianBlurMat[i].SetFloat(m_KernelWidthId, kernelData.Length);
            m_gaussianBlurMat[i].SetVectorArray(m_KernelTapId, kernelData);

            // horizontal blur
            m_gaussianBlurMat[i].SetVector(m_KernelPixelId, new Vector4(1.0f / (ssaSource.width >> i), 0.0f, 0.0f));
            // The horizontal pass goes from RT0 into RT1 and the vertical pass comes back, leaving
            // each blurred level in m_mipRT0 for ApplyFDR.
            Graphics.Blit(m_mipRT0[i], m_mipRT1[i], m_gaussianBlurMat[i]);

            // vertical blur
            m_gaussianBlurMat[i].SetVector(m_KernelPixelId, new Vector4(0.0f, 1.0f / (ssaSource.height >> i), 0.0f));
            Graphics.Blit(m_mipRT1[i], m_mipRT0[i], m_gaussianBlurMat[i]);
        }

        m_applyFDRMat.SetTexture(m_FDRTex1Id, m_mipRT0[0]);
        m_applyFDRMat.SetTexture(m_FDRTex2Id, m_mipRT0[1]);
        m_applyFDRMat.SetTexture(m_FDRTex3Id, m_mipRT0[2]);
        m_applyFDRMat.SetTexture(m_FDRTex4Id, m_mipRT0[3]);
        m_applyFDRMat.SetTexture(m_FDRTex5Id, m_mipRT0[4]);
        m_applyFDRMat.SetFloat(m_AlphaId, Alpha);

        // No source texture is passed; ApplyFDR's result is written straight into ColorMap.
        Graphics.Blit(null, ssaSource, m_applyFDRMat);   // combine the scene and hbm

        // Every texture taken at the start of this frame is released here; the arrays keep stale
        // references until the next frame replaces them.
        for (int i = 0; i < k_BlurMips; ++i)
        {
            RenderTexture.ReleaseTemporary(m_mipRT0[i]);
            RenderTexture.ReleaseTemporary(m_mipRT1[i]);
        }
    }
}
