/*
 * Runs a single FXAA pass over the paperdoll camera's image. Start builds one FXAA component and a
 * profile set to the extreme-quality preset. Each frame, OnPreCull rebinds that profile to a
 * freshly reset context. OnPreRender copies the colour map into the FDR map for shaders and points
 * the camera at the colour map. OnPostRender detaches the camera and antialiases the colour map
 * into the paperdoll's output image.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PaperdollPostPass : MonoBehaviour
{
    private Camera m_camera;

    private FxaaComponent m_Fxaa;
    private MaterialFactory m_MaterialFactory;
    private RenderTextureFactory m_RenderTextureFactory;
    private PostProcessingContext m_Context;
    private PostProcessingProfile m_profile;

    void Start()
    {
        m_camera = GetComponent<Camera>();

        m_Fxaa = new FxaaComponent();
        m_MaterialFactory = new MaterialFactory();
        m_RenderTextureFactory = new RenderTextureFactory();
        m_Context = new PostProcessingContext();
        m_profile = ScriptableObject.CreateInstance<PostProcessingProfile>();

        var fxaaSettings = new AntialiasingModel.Settings()
        {
            method = AntialiasingModel.Method.Fxaa
        };
        fxaaSettings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremeQuality;

        m_profile.antialiasing = new AntialiasingModel();
        m_profile.antialiasing.settings = fxaaSettings;
    }

    void OnPreCull()
    {
        // The context is reset and refilled every frame before Init, so the FXAA pass always sees
        // this camera and this profile.
        var context = m_Context.Reset();
        context.profile = m_profile;
        context.renderTextureFactory = m_RenderTextureFactory;
        context.materialFactory = m_MaterialFactory;
        context.camera = m_camera;
        m_Fxaa.Init(context, m_profile.antialiasing);        
    }

    void OnPreRender()
    {
        Graphics.Blit(RenderTargets.Current.ColorMap, RenderTargets.Current.FDRMap);
        Game.ResourceManager.SetGlobalShaderTexture("_ColorMap", RenderTargets.Current.FDRMap);

        RenderTexture screenRT = RenderTargets.Current.ColorMap;
        // Packs the size and the texel size; for example, a 512x256 map gives (512, 256, 1/512,
        // 1/256).
        Game.ResourceManager.SetGlobalShaderVector("_ColorMap_ST", new Vector4(screenRT.width, screenRT.height, 1.0f / screenRT.width, 1.0f / screenRT.height));

        // FXAA is switched on only when the target has a single sample.
        m_profile.antialiasing.enabled = RenderTargets.Current.Samples == 1;
        m_camera.targetTexture = RenderTargets.Current.ColorMap;
    }

    void OnPostRender()
    {
        // The camera's target is cleared before the colour map is used as the FXAA source.
        m_camera.targetTexture = null;
        m_Fxaa.Render(RenderTargets.Current.ColorMap, Paperdoll.RenderImage);
    }
}
