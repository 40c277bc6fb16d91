/*
 * Sets up the main scene camera. Before each render it rebuilds two command buffers attached at
 * Start, then points the camera at the current color map. The buffer before forward opaques
 * computes ambient occlusion into the FDR map through estimate, horizontal blur, vertical blur and
 * output passes. It does this only when both the game option and _AOEnable allow it. The buffer
 * before forward transparents redraws each active transparent renderer tracked by GameRender with
 * its stored materials and passes. The global _AOMap points at the FDR map when AO is on and at a
 * white texture otherwise.
 */
using UnityEngine;
using UnityEngine.Rendering;

using Game;
using System;

public class MainPass : MonoBehaviour {

    private int m_MainTexId     = -1;
    private int m_AOMapId       = -1;

    /// <summary>
    /// Pass indices of the AO material; UpdateAOCmdb also reuses these numbers as temporary
    /// render-target ids.
    /// </summary>
    private struct Pass {

        public static int Estimate  = 0;
        public static int BlurHorz  = 1;
        public static int BlurVert  = 2;
        public static int Output    = 3;
        public static int Debug     = 4;

    }

    Camera m_camera;

    CommandBuffer m_transparentPrePassCmdb;

    public bool _AOEnable = false;
    CommandBuffer m_aoCmdb;
    Material m_aoMtl;

    public bool _AODebug;
    [Range(0, 20)] public float _AOIntensity = 1f;
    [Range(0, 5)] public float _AORadius = 1f;
    public bool _AODownsample = true;
    [Range(1, 16)] public int _AOSamples = 10;

    void Start() {

        m_MainTexId     = Shader.PropertyToID("_MainTex");
        m_AOMapId       = Shader.PropertyToID("_AOMap");

        m_camera = GetComponent<Camera>();

        CreateTransparentPrePassResources();
        CreateAOResources();

        UpdateOptions();
    }

    void UpdateOptions() {
    }

    void Update() {

        UpdateOptions();
    }

    void CreateTransparentPrePassResources() {

        m_transparentPrePassCmdb = new CommandBuffer();
        m_transparentPrePassCmdb.name = "Transparent Pre-pass";

        m_camera.AddCommandBuffer(CameraEvent.BeforeForwardAlpha, m_transparentPrePassCmdb);
    }

    void UpdateTransparentPrePassCmdb() {

        m_transparentPrePassCmdb.Clear();

        foreach (var kvp in GameRender.Instance.TransparentRenderers) {

            // Skips destroyed renderers: Unity's overloaded equality treats a destroyed object as
            // null.
            if (null == kvp.Key) {
                continue;
            }

            var components = kvp.Value;

            if ( !components.alphaControl.gameObject.activeSelf ) {
                continue;
            }

            for ( int m = 0; m < kvp.Value.materials.Length; m++ ) {

                if (null == components.materials[m]) {
                    continue;
                }

                // Draws submesh m with material m and pass m, so materials and passes are read as
                // parallel arrays indexed by submesh.
                m_transparentPrePassCmdb.DrawRenderer(kvp.Key, kvp.Value.materials[m], m, kvp.Value.passes[m]);

            }
        }
    }


    void CreateAOResources()
    {
        Shader validityCheckShader = Game.ResourceManager.LoadShader("Game/Internal/AO");

        m_aoMtl = new Material(validityCheckShader);

        UpdateAOMaterial();

        m_aoCmdb = new CommandBuffer();
        m_aoCmdb.name = "AO";

        m_camera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, m_aoCmdb);
    }

    void UpdateAOMaterial()
    {
        // Clears all keywords before setting values, so no keyword state is left on the material.
        m_aoMtl.shaderKeywords = null;
        m_aoMtl.SetFloat("_Intensity", _AOIntensity);
        m_aoMtl.SetFloat("_Radius", _AORadius);
        // The shader gets the scale (0.5 or 1), while UpdateAOCmdb divides the target size by the
        // matching factor 2 or 1.
        m_aoMtl.SetFloat("_Downsample", _AODownsample ? 0.5f : 1f);
        m_aoMtl.SetInt("_SampleCount", _AOSamples);
        m_aoMtl.SetInt("_ColorMask", 1);
    }

    void UpdateAOCmdb() {

        // Cleared every frame and left empty when AO is off, so the attached buffer then does
        // nothing.
        m_aoCmdb.Clear();

        bool ao_options_enabled = GameState.Option.GetOption(GameOption.BoolOption.AMBIENT_OCCLUSION_ENABLED);

        bool ao_exp_settings = _AOEnable;

        if (!ao_options_enabled || !ao_exp_settings) {
            return;
        }

        int width = RenderTargets.Current.ColorMap.width;
        int height = RenderTargets.Current.ColorMap.height;

        int downsampleFactor = _AODownsample ? 2 : 1;

        int ret = Pass.Estimate;
        // With downsampling the estimate is half size: a 1920x1080 color map gives a 960x540
        // estimate, which the horizontal blur writes back at full 1920x1080.
        m_aoCmdb.GetTemporaryRT(ret, width / downsampleFactor, height / downsampleFactor, 0, FilterMode.Bilinear, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        m_aoCmdb.Blit(null, ret, m_aoMtl, Pass.Estimate);

        int blurHorzResult = Pass.BlurHorz;
        m_aoCmdb.GetTemporaryRT(blurHorzResult, width, height, 0, FilterMode.Bilinear, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        // _MainTex is set globally as well as passed as the Blit source, so the pass reads this
        // intermediate under that name.
        m_aoCmdb.SetGlobalTexture(m_MainTexId, ret);
        m_aoCmdb.Blit(ret, blurHorzResult, m_aoMtl, Pass.BlurHorz);

        // The buffer runs in order, so each intermediate is released only after the next pass has
        // read it.
        m_aoCmdb.ReleaseTemporaryRT(ret);

        ret = Pass.BlurVert;
        m_aoCmdb.GetTemporaryRT(ret, width, height, 0, FilterMode.Bilinear, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        m_aoCmdb.SetGlobalTexture(m_MainTexId, blurHorzResult);
        m_aoCmdb.Blit(blurHorzResult, ret, m_aoMtl, Pass.BlurVert);

        m_aoCmdb.ReleaseTemporaryRT(blurHorzResult);

        // The result goes into the FDR map, which OnPreRender exposes as _AOMap to the opaque pass
        // that follows.
        m_aoCmdb.Blit(ret, RenderTargets.Current.FDRMap, m_aoMtl, Pass.Output);

        m_aoCmdb.ReleaseTemporaryRT(ret);
    }

    void OnPreRender() {

        bool ao_options_enabled = GameState.Option.GetOption(GameOption.BoolOption.AMBIENT_OCCLUSION_ENABLED);

        bool ao_exp_settings = _AOEnable;

        if (ao_options_enabled && ao_exp_settings) {
            Shader.SetGlobalTexture(m_AOMapId, RenderTargets.Current.FDRMap);
        }

        else {
            Shader.SetGlobalTexture(m_AOMapId, GameRender.Instance.DefaultWhiteTexture);
        }

        // Rebuilt every frame before rendering, so both buffers follow the current options,
        // render-target size and set of transparent renderers.
        UpdateAOCmdb();
        UpdateTransparentPrePassCmdb();

        // OnPostRender resets this to null once the render is done.
        m_camera.targetTexture = RenderTargets.Current.ColorMap;
    }

    void OnPostRender() {
        m_camera.targetTexture = null;
    }

    void OnDestroy() {

        if (m_aoMtl != null) Destroy(m_aoMtl);
    }

}
