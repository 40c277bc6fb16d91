/*
 * Prepares the shared paperdoll targets and the global shader state before the paperdoll camera
 * draws into its colour map, then releases that target after drawing.
 */
using UnityEngine;

public class PaperdollRender : BaseRender
{
	public Texture2D Background;
	
    private Camera m_camera;    
    private Material m_blitMtl;

    protected override void OnyxStart()
    {
        base.OnyxStart();
        m_camera = GetComponent<Camera>();
        
        m_blitMtl = new Material(Game.ResourceManager.LoadShader("Game/Internal/Blit"));
        m_blitMtl.SetColor("_ColorScale", new Color(1,1,1,0));
    }
    
    void OnPreRender()
    {
        // Later reads of RenderTargets.Current in this frame go to the paperdoll's own targets.
        RenderTargets.Current = Paperdoll.RenderTargets;

        Shader.SetGlobalFloat("Game_FadeFX", 1);

        float t = Paperdoll.Instance.Time;
        // At t = 10 this gives (0.5, 10, 20, 30).
        Shader.SetGlobalVector("Game_Time", new Vector4(t / 20, t, t * 2, t * 3));

        if (Background != null)
        {
            Graphics.Blit(Background, RenderTargets.Current.ColorMap, m_blitMtl);
        }
        RenderTexture.active = RenderTargets.Current.FDRMap;
        // Clears colour only, to opaque black, and leaves depth untouched.
        GL.Clear(false, true, new Color(0,0,0, 1));

        GameRender.Instance.SetDayNightRender(null);
        Game.ResourceManager.SetGlobalShaderTexture("Game_LevelShadow", BlankShadowMap);
        // A zero scale maps every position to the origin in shadow space.
        Game.ResourceManager.SetGlobalShaderMatrix("Game_LevelShadowMVP", Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.zero));
        Game.ResourceManager.SetGlobalShaderVector("Game_CloudParameters0", Vector4.zero);

        m_camera.targetTexture = RenderTargets.Current.ColorMap;
    }

    void OnPostRender()
    {
        m_camera.targetTexture = null;
    }

    protected override void OnyxDestroy()
    {
        base.OnyxDestroy();

        if (m_blitMtl != null)
        {
            Game.ResourceManager.DestroyMaterial(m_blitMtl);
        }
    }
}
