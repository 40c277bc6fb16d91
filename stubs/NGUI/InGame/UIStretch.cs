/*
 * UI toolkit stretch: scales its object to the width and/or height of its container (see UIAnchor
 * for the containers), times relativeSize, plus a pixel adjustment. It repositions when the
 * container's size changes and passes on a Size change.
 */
using Game.UI;
using UnityEngine;

public class UIStretch : UIContainerLayout
{
	public enum Style { None, Horizontal, Vertical, Both }

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;
	public Vector2 pixelAdjustment = Vector2.zero;

	protected override DependencyTypeFlags DependencyType { get { return DependencyTypeFlags.Size; } }

	public override DependencyTypeFlags GetOutgoingFlags(DependencyTypeFlags incomingTypes) { return DependencyTypeFlags.Size; }

	public override void Reposition()
	{
		if (style == Style.None) return;
		Rect rect;
		if (!UIAnchor.GetContainerRect(this, transform.parent, out rect)) return;
		Vector3 scale = transform.localScale, next = scale;
		if (style == Style.Horizontal || style == Style.Both) next.x = rect.width * relativeSize.x + pixelAdjustment.x;
		if (style == Style.Vertical || style == Style.Both) next.y = rect.height * relativeSize.y + pixelAdjustment.y;
		if (next != scale) transform.localScale = next;
	}
}
