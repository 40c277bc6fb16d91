/*
 * Places its object just past the farthest of several widgets (the lowest of a column, say): each
 * frame it takes the largest extent of the widgets' bounds on its axis and sits there, plus an
 * offset.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIAnchorToMaximum : OnyxBehavior
	{
		public List<UIWidget> Widgets = new List<UIWidget>();
		[Tooltip("True follows the widgets' bottom edge (downwards), false their right edge.")]
		public bool Vertical = true;
		public float Offset;

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			if (transform.parent == null)
				return;
			bool any = false;
			float extent = 0f;
			foreach (UIWidget widget in Widgets)
			{
				if (widget == null || !widget.gameObject.activeInHierarchy)
					continue;
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(widget.transform);
				Vector3 corner = transform.parent.InverseTransformPoint(widget.transform.TransformPoint(Vertical ? new Vector3(0f, b.min.y) : new Vector3(b.max.x, 0f)));
				float value = Vertical ? -corner.y : corner.x;
				if (!any || value > extent)
					extent = value;
				any = true;
			}
			if (!any)
				return;
			Vector3 p = transform.localPosition;
			transform.localPosition = Vertical ? new Vector3(p.x, -(extent + Offset), p.z) : new Vector3(extent + Offset, p.y, p.z);
		}
	}
}
