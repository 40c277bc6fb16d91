/*
 * Renders the UI camera into the FDR map over the main depth buffer, then blurs that map and
 * composites it into the color map. The blur material steps horizontally. The apply-UI material
 * reuses the same taps with a vertical pixel step, and also receives the unblurred FDR map as
 * _UITex plus the Alpha factor.
 */
using UnityEngine;
using Game;

public class InGameUIPass : MonoBehaviour {

    int m_KernelWidthId = -1;
    int m_KernelTapId = -1;
    int m_KernelPixelId = -1;
    int m_AlphaId = -1;
    int m_UITexId = -1;

    public const int        k_BlurResolution        = 1920;

    // input
    [Range(1, 20)]
    public int BackgroundBlurRadius = 1;

    [Range(0, 1)]
    public float Alpha = 1;

    Camera      m_camera;
    Material    m_gaussianBlurMat;
    Material    m_applyUIMat;

    void Start() {

        m_camera      = GetComponent<Camera>();

        m_KernelWidthId     = Shader.PropertyToID("KernelWidth");
        m_KernelTapId       = Shader.PropertyToID("KernelTap");
        m_KernelPixelId     = Shader.PropertyToID("KernelPixel");
        m_AlphaId           = Shader.PropertyToID("_Alpha");
        m_UITexId           = Shader.PropertyToID("_UITex");

        // Sets each tap array at its maximum length first, because Unity fixes a material's array
        // size on first assignment; later, shorter tap arrays must fit inside it.
        var initialTaps = new Vector4[GaussianBlur.KernelMaxTaps];

        m_gaussianBlurMat = new Material(ResourceManager.LoadShader("Game/Internal/GaussianBlur"));
        m_gaussianBlurMat.SetVectorArray(m_KernelTapId, initialTaps);

        m_applyUIMat = new Material(ResourceManager.LoadShader("Game/UI/ApplyUI"));
        m_applyUIMat.SetVectorArray(m_KernelTapId, initialTaps);
    }

    void OnDestroy() {

        if (m_gaussianBlurMat != null) Destroy(m_gaussianBlurMat);
        if (m_applyUIMat != null) Destroy(m_applyUIMat);
    }

    void OnPreRender() {

        m_camera.targetTexture = null;
        m_camera.SetTargetBuffers(RenderTargets.Current.FDRMap.colorBuffer, RenderTargets.Current.ColorMap.depthBuffer);
    }

    void OnPostRender() {

        RenderTexture blurredUI;

        blurredUI = RenderTexture.GetTemporary(RenderTargets.Current.Size.x, RenderTargets.Current.Size.y, 0, RenderTextureFormat.ARGB32);

        int blurPixels = 1 + BackgroundBlurRadius * 2;
        // Scales the blur width from a 1920-pixel reference to the current screen: radius 1 gives
        // 3 pixels, and on a 1280-wide screen r = 3/1920*1280 = 2.
        float r =  (blurPixels / (float)k_BlurResolution) * Screen.width;

        int KernelWidth = Mathf.FloorToInt(r);

        // Clamps into 3..127, the range GetUniforms accepts, then ORs in 1 to force an odd size: 2
        // becomes 3, 4 becomes 5, 127 stays 127.
        KernelWidth = Mathf.Max(3, Mathf.Min(GaussianBlur.KernelMaxTaps * 4 - 1, KernelWidth)) | 1;


        // Create taps with which to perform a blur with of KernelWidth

        var taps = GaussianBlur.GetUniforms(KernelWidth);

        m_gaussianBlurMat.SetFloat(m_KernelWidthId, taps.Length);
        m_gaussianBlurMat.SetVectorArray(m_KernelTapId, taps);
        m_gaussianBlurMat.SetVector(m_KernelPixelId, new Vector4(1f / Screen.width, 0, 0, 0));

        // Blur the background

        Graphics.Blit(RenderTargets.Current.FDRMap, blurredUI, m_gaussianBlurMat);

        // Blend the blurred background with the UI

        m_applyUIMat.SetFloat(m_KernelWidthId, taps.Length);
        m_applyUIMat.SetVectorArray(m_KernelTapId, taps);
        m_applyUIMat.SetFloat(m_AlphaId, Alpha);
        m_applyUIMat.SetVector(m_KernelPixelId, new Vector4(0, 1f / Screen.height, 0, 0));
        m_applyUIMat.SetTexture(m_UITexId, RenderTargets.Current.FDRMap);

        Graphics.Blit(blurredUI, RenderTargets.Current.ColorMap, m_applyUIMat);

        RenderTexture.ReleaseTemporary(blurredUI);
    }

}
