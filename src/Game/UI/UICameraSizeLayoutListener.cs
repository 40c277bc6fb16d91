/*
 * Watches the attached camera's pixel rectangle every update and marks size dirty whenever it
 * changes. It exposes the last rectangle it saw as bounds.
 */
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Listens for the attached Camera's pixelRect to change, sends a dirty signal when it does.")]
	public class UICameraSizeLayoutListener : UILayoutComponent
	{
		public override bool IsLayout { get { return false; } }
        
		/// <summary>
		/// Starts as the default Rect, so the first camera rect that differs from it marks size
		/// dirty.
		/// </summary>
		private Rect m_lastRect;
		private Camera m_camera;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_camera = GetComponent<Camera>();
		}
		
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			Rect r = m_camera.pixelRect;
			if(r != m_lastRect)
			{
				IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Size);
				m_lastRect = r;
			}
		}
		
		public override void Reposition() {}
		
		/// <summary>
		/// Reflects the rect from the last update, with z centre and depth zero.
		/// </summary>
		public Bounds GetBounds()
		{
			return new Bounds(m_lastRect.center, m_lastRect.size);
		}
	}
}
