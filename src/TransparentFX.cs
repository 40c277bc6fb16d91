/*
 * Before its camera renders, clears RenderTargets.Current.FDRMap to transparent black, then binds
 * ColorMap and FDRMap as two color outputs sharing ColorMap's depth buffer; after rendering it
 * clears the target texture.
 */
using UnityEngine;
using Game;

public class TransparentFX : MonoBehaviour
{
    private Camera m_camera;

	/// <summary>
	/// Reused every frame; index 0 is the first shader output and index 1 the second.
	/// </summary>
	RenderBuffer[] m_tempColorTargets = new RenderBuffer[2];

    void Start()
    {
        m_camera = GetComponent<Camera>();
    }

    void OnPreRender()
    {
        RenderTexture.active = RenderTargets.Current.FDRMap;
        // Only color is cleared, so ColorMap's depth, which the camera still uses, is kept.
        GL.Clear(false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));

        m_tempColorTargets[0] = RenderTargets.Current.ColorMap.colorBuffer;
        m_tempColorTargets[1] = RenderTargets.Current.FDRMap.colorBuffer;

        m_camera.SetTargetBuffers(m_tempColorTargets, RenderTargets.Current.ColorMap.depthBuffer);
    }

    void OnPostRender()
    {
        // Done Drawing, clear targets and leave some defaults in rendertarget, just in case we leave it in a weird state
        m_camera.targetTexture = null;
    }
}
