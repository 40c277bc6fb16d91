/*
 * Lazily supplies a 1×1 shadow-map render texture cleared to depth 0, rebuilding it whenever its
 * GPU resource is missing, and releases it on destroy.
 */
using Game.Graphics;
using UnityEngine;

// Classes that inherit from BaseRender Should only be used in Editor Mode and are not removed from the build
// Runtime rendering shoud instance these outside of these classes (example: ShadowBufferShared.cs)
public class BaseRender : Onyx.OnyxBehavior
{
	private RenderTexture m_shadowTX;
	
	public RenderTexture BlankShadowMap
	{
		get
		{
			// The texture is recreated and recleared if its GPU resource was released, even when
			// the C# object still exists.
			if (m_shadowTX == null || !m_shadowTX.IsCreated())
			{
				if (m_shadowTX == null)
				{
					m_shadowTX = new RenderTexture(1, 1, 24, RenderTextureFormat.Shadowmap);
					m_shadowTX.name = "BlankShadowMap RT";
				}
				if (!m_shadowTX.IsCreated())
				{
					m_shadowTX.Create();
				}

				// The previously active target is restored so that callers rendering elsewhere are
				// not disturbed.
				RenderTexture cachedRenderTarget = RenderTexture.active;
				RenderTexture.active = m_shadowTX;
				// Only depth is cleared, to 0; colour is left alone.
				GL.Clear(true, false, Color.black, 0f);
				RenderTexture.active = cachedRenderTarget;
			}
			
			return m_shadowTX;
		}
	}
	
	protected override void OnyxDestroy()
	{
		base.OnyxDestroy();
		
		if (m_shadowTX != null)
		{
			// Editor-time texture generation
			if (Application.isPlaying)
			{
				Game.ResourceManager.DestroyTexture(m_shadowTX);
			}
			else
			{
				Game.ResourceManager.DestroyTextureImmediate(m_shadowTX, false);
			}
		}
	}
}
