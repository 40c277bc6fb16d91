/*
 * Makes its camera draw objects through a replacement shader, selected by each shader's RenderType
 * tag, into RenderTargets.Current.TMap.
 */
using UnityEngine;
using Game;

public class TranslucentPrePass : MonoBehaviour
{
    private Camera m_camera;
    private Shader m_depthSH;

    void Start()
    {
        m_camera = GetComponent<Camera>();

        // load depth write shader
        m_depthSH = ResourceManager.LoadShader("Game/Internal/TranslucentPrePass");
        // If the shader is missing, Start returns before the replacement is set, so the camera
        // draws normally while OnPreRender still redirects it to TMap.
        if (!m_depthSH)
        {
            Debug.LogError("can't find shader");
            return;
        }

        // we set this shader to draw anything with the RenderType tag in the shader set to Transparent
        m_camera.SetReplacementShader(m_depthSH, "RenderType");
    }

    // Called before this camera starts drawing
    void OnPreRender()
    {
        RenderTexture.active = RenderTargets.Current.TMap;
        // Only color is cleared, not depth; the red channel holds the main camera's far clip
        // distance, so pixels where nothing is drawn read as that distance.
        GL.Clear(false, true, new Color(Onyx.OnyxMainCamera.MainCamera.farClipPlane, 0.0f, 0.0f, 0.0f));
        m_camera.targetTexture = RenderTargets.Current.TMap;
    }

    // Called after this camera finishes drawing
    void OnPostRender()
    {
        // Done Drawing, clear targets and leave some defaults in rendertarget, just in case we leave it in a weird state
        m_camera.targetTexture = null;
    }
}
