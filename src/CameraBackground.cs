/*
 * Draws a fixed texture into the camera's target before each render, and clears only depth so the
 * scene draws over it.
 */
using UnityEngine;

public class CameraBackground : MonoBehaviour
{
	public Texture2D Texture;
	
	private Camera m_camera;
	
	void Start()
	{
		m_camera = GetComponent<Camera>();
		if (Texture != null)
		{
			m_camera.clearFlags = CameraClearFlags.Depth; // Don't wipe color because we are going to draw over it
		}
	}
	
	void OnPreRender()
	{
		if (Texture == null)
		{
			return;
		}
		
		RenderTexture cachedRenderTarget = RenderTexture.active;
		// The camera's own target texture takes priority over whichever target is active.
		if (m_camera.targetTexture != null)
		{
			cachedRenderTarget = m_camera.targetTexture;
		}
		
		Graphics.Blit(Texture, cachedRenderTarget);
	}
}
