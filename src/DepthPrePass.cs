/*
 * Attached to a camera, it renders the scene with the DepthPrePass replacement shader into two
 * colour targets, ZMap and NMap, which share ColorMap's depth buffer.
 */
using Game;
using UnityEngine;

public class DepthPrePass : MonoBehaviour
{
	private Camera m_camera;
    private Shader m_depthSH;
    private RenderBuffer[] s_tempColorBuffers = new RenderBuffer[2];

	private void Start()
	{
		m_camera = GetComponent<Camera>();
        m_depthSH = ResourceManager.LoadShader("Game/Internal/DepthPrePass");

		if (!m_depthSH)
		{
			Debug.LogError("can't find shader");
			return;
		}

		m_camera.SetReplacementShader(m_depthSH, "RenderType");
	}

    private void OnPreRender()
    {
        RenderTexture.active = RenderTargets.Current.ZMap;
        // Only colour is cleared, and ZMap's red channel is set to the main camera's far clip
        // distance, so pixels left unwritten read as that distance.
        GL.Clear(false, true, new Color(Onyx.OnyxMainCamera.MainCamera.farClipPlane, 0, 0, 0));

        m_camera.targetTexture = null;
        s_tempColorBuffers[0] = RenderTargets.Current.ZMap.colorBuffer;
        s_tempColorBuffers[1] = RenderTargets.Current.NMap.colorBuffer;
        m_camera.SetTargetBuffers(s_tempColorBuffers, RenderTargets.Current.ColorMap.depthBuffer);
    }

    private void OnPostRender()
    {
    }
}
