/*
 * Places a popup (a tooltip) beside the thing it describes, like a context menu: at the anchor's
 * corner named by the preferred pivot, moved by PixelOffset. When the popup would run off the right
 * of the screen it opens to the left instead and IsFlipped tells its layouts to mirror themselves.
 * Each placement marks the position dependents dirty.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UILikeContext : UILayoutComponent
	{
		public Vector2 PixelOffset;
		public IUIWidgetPivot PreferredPivot = IUIWidgetPivot.BottomLeft;

		private Transform m_anchor;
		private Rect m_anchorRect;

		public bool IsFlipped { get; private set; }

		public override bool IsLayout { get { return true; } }

		/// Anchors to a widget: the popup opens at the widget's corner.
		public void SetAnchor(IUIWidget widget, IUIWidgetPivot pivot)
		{
			m_anchor = widget != null ? widget.transform : null;
			Vector2 size = widget != null ? Vector2.Scale(widget.GetRelativeSize(), (Vector2)widget.transform.localScale) : Vector2.zero;
			m_anchorRect = new Rect(Vector2.zero, size);
			PreferredPivot = pivot;
			Reposition();
		}

		/// Anchors to an object or, with none, to a world rectangle.
		public void SetAnchor(Transform anchor, Rect world, IUIWidgetPivot pivot)
		{
			m_anchor = anchor;
			m_anchorRect = world;
			PreferredPivot = pivot;
			Reposition();
		}

		public override void Reposition()
		{
			Vector3 origin = m_anchor ? m_anchor.position : (Vector3)m_anchorRect.position;
			bool right = PreferredPivot == IUIWidgetPivot.TopRight || PreferredPivot == IUIWidgetPivot.Right || PreferredPivot == IUIWidgetPivot.BottomRight;
			Camera cam = UICamera.mainCamera;
			IsFlipped = cam != null && !right && cam.WorldToScreenPoint(origin).x > Screen.width * 0.5f;
			float x = (right || IsFlipped) ? -PixelOffset.x : m_anchorRect.width + PixelOffset.x;
			transform.position = origin + new Vector3(x, PixelOffset.y, 0f);
			IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Position);
		}
	}
}
