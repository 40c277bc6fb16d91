/*
 * UI toolkit anchor: places its object at one side or corner of its container (a widget, a panel's
 * clip rectangle, a generic container, or the UI camera's view), plus a pixel offset and an offset
 * relative to its own size. It repositions when the container's size or position changes and
 * passes on a Position change.
 */
using Game.UI;
using UnityEngine;

public class UIAnchor : UIContainerLayout
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side AnchorSide = Side.Center;
	public Vector2 PixelOffset = Vector2.zero;
	public Vector2 SelfRelativeOffset = Vector2.zero;

	protected override DependencyTypeFlags DependencyType { get { return UILayoutData.DependencySizeAndPosition; } }

	public override DependencyTypeFlags GetOutgoingFlags(DependencyTypeFlags incomingTypes) { return DependencyTypeFlags.Position; }

	public override void Reposition()
	{
		Rect rect;
		if (!GetContainerRect(this, transform.parent, out rect)) return;
		Vector2 p = rect.GetPoint(AnchorSide) + PixelOffset;
		UIWidget self = GetComponent<UIWidget>();
		Vector2 selfSize = self != null ? Vector2.Scale(self.relativeSize, transform.localScale) : (Vector2)transform.localScale;
		p += Vector2.Scale(SelfRelativeOffset, selfSize);
		Vector3 pos = transform.localPosition;
		Vector3 next = new Vector3(p.x, p.y, pos.z);
		if (next != pos) transform.localPosition = next;
	}

	/// The container's rectangle in the local space of `space` (world space when null).
	public static bool GetContainerRect(UIContainerLayout layout, Transform space, out Rect rect)
	{
		rect = new Rect();
		Vector3 a, b;
		IUILayoutComponent container = layout.LayoutContainer;
		UIPanel panel = layout.PanelContainer;
		IUIWidget widget = container as IUIWidget;
		IUIContainer generic = layout.GenericContainer;
		if (panel != null)
		{
			Vector4 c = panel.clipRange;
			if (panel.clipping == UIDrawCall.Clipping.None) return ViewRect(layout.uiCamera, space, out rect);
			a = panel.transform.TransformPoint(new Vector3(c.x - c.z * 0.5f, c.y - c.w * 0.5f));
			b = panel.transform.TransformPoint(new Vector3(c.x + c.z * 0.5f, c.y + c.w * 0.5f));
		}
		else if (widget != null)
		{
			Vector2 off = widget.GetOffset(), size = widget.GetRelativeSize();
			Transform t = widget.ToWorld();
			a = t.TransformPoint(new Vector3(off.x, off.y - size.y));
			b = t.TransformPoint(new Vector3(off.x + size.x, off.y));
		}
		else if (generic != null)
		{
			Bounds bounds = generic.GetBounds();
			Transform t = generic.transform;
			Vector3 centre = t.localPosition + bounds.center;
			Vector3 half = Vector3.Scale(bounds.size, t.localScale) * 0.5f;
			a = centre - half;
			b = centre + half;
			if (t.parent != null) { a = t.parent.TransformPoint(a); b = t.parent.TransformPoint(b); }
		}
		else return ViewRect(layout.uiCamera, space, out rect);
		rect = ToRect(a, b, space);
		return true;
	}

	private static bool ViewRect(Camera cam, Transform space, out Rect rect)
	{
		rect = new Rect();
		if (cam == null) return false;
		Rect r = cam.pixelRect;
		rect = ToRect(cam.ScreenToWorldPoint(new Vector3(r.xMin, r.yMin, 0f)), cam.ScreenToWorldPoint(new Vector3(r.xMax, r.yMax, 0f)), space);
		return true;
	}

	private static Rect ToRect(Vector3 a, Vector3 b, Transform space)
	{
		if (space != null) { a = space.InverseTransformPoint(a); b = space.InverseTransformPoint(b); }
		return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
	}
}
