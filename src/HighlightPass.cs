/*
 * Renders objects through a highlight replacement shader, chosen by their HighlightType tag, into
 * the FDR map while testing against the main color map's depth buffer. Before each render the FDR
 * map's color is cleared to transparent black.
 */
using UnityEngine;
using Game;

public class HighlightPass : MonoBehaviour {

	Camera m_camera;

	Shader m_highlightSh;

	void Start() {

		m_camera = GetComponent<Camera>();

        m_highlightSh = ResourceManager.LoadShader("Game/Internal/HighlightPass");

		if ( m_highlightSh ) {

			m_camera.SetReplacementShader(m_highlightSh, "HighlightType");
		}
		else {

			Debug.LogError( "can't find shader" );
		}

	}

	void OnPreRender() {

        RenderTexture.active = RenderTargets.Current.FDRMap;
        GL.Clear(false, true, new Color(0, 0, 0, 0));

        m_camera.targetTexture = null;
        m_camera.SetTargetBuffers(RenderTargets.Current.FDRMap.colorBuffer, RenderTargets.Current.ColorMap.depthBuffer);

    }

	void OnPostRender() {
	}

}
