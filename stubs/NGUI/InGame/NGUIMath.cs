/*
 * UI toolkit maths: the bounds of every widget under a transform, in that transform's local space.
 */
using Game.UI;
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		// Measures the game's IUIWidget components, where NGUI's own version measures UIWidget
		// components.
		IUIWidget[] widgets = t.GetComponentsInChildren<IUIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
		foreach (IUIWidget w in widgets)
		{
			Vector2 off = w.GetOffset(), size = w.GetRelativeSize();
			Transform wt = w.ToWorld();
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = new Vector3(off.x + ((i & 1) != 0 ? size.x : 0f), off.y - ((i & 2) != 0 ? size.y : 0f));
				Vector3 p = t.InverseTransformPoint(wt.TransformPoint(corner));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
