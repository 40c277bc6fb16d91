/*
 * A texture shown through a mask: only where the mask texture is opaque does the picture show.
 * The mask is given as a texture or as the path of one.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIClippedTexture : OnyxBehavior
	{
		private Texture m_clipMask;
		private string m_clipMaskPath;

		public Texture ClipMask
		{
			get { return m_clipMask; }
			set
			{
				m_clipMask = value;
				m_clipMaskPath = null;
				Apply();
			}
		}

		public string ClipMaskPath
		{
			get { return m_clipMaskPath; }
			set
			{
				m_clipMask = string.IsNullOrEmpty(value) ? null : Resources.Load<Texture2D>(value);
				m_clipMaskPath = value;
				Apply();
			}
		}

		private void Apply()
		{
			UITexture texture = GetComponent<UITexture>();
			if (texture != null && texture.material != null)
				texture.material.SetTexture("_ClipTex", m_clipMask);
		}
	}
}
