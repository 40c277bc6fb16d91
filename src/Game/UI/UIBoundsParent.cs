/*
 * A layout container whose size is the bounds of the widgets below it, in its own local space.
 * Reposition measures them again; when the bounds changed, the layouts that depend on this
 * container (registered through IUILayoutExtender.RegisterDependent) are marked dirty for
 * position and size.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIBoundsParent : UILayoutComponent, IUIContainer
	{
		private Bounds m_bounds;

		public Bounds Bounds { get { return m_bounds; } }

		public override bool IsLayout { get { return true; } }

		public override DependencyTypeFlags IListenFor { get { return DependencyTypeFlags.Position | DependencyTypeFlags.Size; } }

		public Bounds GetBounds()
		{
			return m_bounds;
		}

		protected override void OnyxEnable()
		{
			m_bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
			base.OnyxEnable();
		}

		public override void Reposition()
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
			if (bounds == m_bounds)
				return;
			m_bounds = bounds;
			IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Position | DependencyTypeFlags.Size);
		}
	}
}
