/*
 * Points this camera at the current color render target only while it renders, then unbinds it.
 */
using UnityEngine;

public class GameRenderSetBuffers : MonoBehaviour {

	Camera m_camera;

	void Start() {

		m_camera = GetComponent<Camera>();

	}

	void OnPreRender() {

		m_camera.targetTexture = RenderTargets.Current.ColorMap;

	}

	void OnPostRender() {

		m_camera.targetTexture = null;

	}

}
