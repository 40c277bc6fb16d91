/*
 * A texture widget whose picture is loaded by path when it is needed (backgrounds, illustrations),
 * and unloaded when the path changes.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIDynamicLoadTexture : OnyxBehavior
	{
		[SerializeField] private string m_path;

		private UITexture m_texture;

		public string Path { get { return m_path; } set { SetPath(value); } }

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			Load();
		}

		public void SetPath(string path)
		{
			if (m_path == path)
				return;
			m_path = path;
			Load();
		}

		private void Load()
		{
			if (m_texture == null)
				m_texture = GetComponent<UITexture>();
			if (m_texture != null)
				m_texture.mainTexture = string.IsNullOrEmpty(m_path) ? null : Resources.Load<Texture2D>(m_path);
		}
	}
}
