/*
 * UI toolkit table: lays its active children out in rows of `columns` cells (one column by
 * default), each cell as wide and tall as the largest widget bounds in its column and row, with
 * padding around them; reverseSort lays them out last child first. It marks itself dirty for
 * Position when its active child count changes.
 */
using System.Collections.Generic;
using Game.UI;
using Onyx;
using UnityEngine;

public class UITable : UILayoutComponent
{
	public int columns = 1;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public bool reverseSort;

	private int m_oldChildCount;

	protected override void OnyxLateUpdate()
	{
		base.OnyxLateUpdate();
		int count = HierarchyUtility.CountActiveChildren(transform);
		if (count != m_oldChildCount)
		{
			m_oldChildCount = count;
			IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Position);
		}
	}

	public override void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform c = transform.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) children.Add(c);
		}
		if (reverseSort) children.Reverse();
		int cols = columns > 0 ? columns : children.Count;
		if (cols == 0) return;
		int rows = (children.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[children.Count];
		float[] width = new float[cols], height = new float[rows];
		for (int i = 0; i < children.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i]);
			Vector3 s = Vector3.Scale(bounds[i].size, children[i].localScale);
			width[i % cols] = Mathf.Max(width[i % cols], s.x);
			height[i / cols] = Mathf.Max(height[i / cols], s.y);
		}
		float y = 0f;
		for (int r = 0, i = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && i < children.Count; c++, i++)
			{
				Transform t = children[i];
				Vector3 min = Vector3.Scale(bounds[i].min, t.localScale), max = Vector3.Scale(bounds[i].max, t.localScale);
				t.localPosition = new Vector3(x + padding.x - min.x, y - padding.y - max.y, t.localPosition.z);
				x += width[c] + padding.x * 2f;
			}
			y -= height[r] + padding.y * 2f;
		}
	}
}
