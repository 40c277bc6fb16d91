/*
 * Extension helpers for Unity Rect: testing overlap, growing by a margin, shifting, stretching to
 * take in a point, and reading the point at a named anchor side. Rect is a struct, so each helper
 * returns a new value and leaves its argument unchanged.
 */
using UnityEngine;

public static class RectExtender
{
	/// <summary>
	/// Overlap must be strictly positive on both axes, so rectangles that only share an edge, such
	/// as xMax 5 against xMin 5, do not intersect.
	/// </summary>
	public static bool Intersects(this Rect a, Rect b)
	{
		float deltaXMin = a.xMax - b.xMin;
		float deltaXMax = b.xMax - a.xMin;
		float deltaYMin = a.yMax - b.yMin;
		float deltaYMax = b.yMax - a.yMin;

		return (deltaXMin > 0 && deltaXMax > 0 && deltaYMin > 0 && deltaYMax > 0);
	}

	/// <summary>
	/// A negative amount shrinks the rect by that much on every side.
	/// </summary>
	public static Rect Pad(this Rect rect, float amount)
	{
		var result = new Rect(rect);
		result.xMin -= amount;
		result.xMax += amount;
		result.yMin -= amount;
		result.yMax += amount;
		return result;
	}

	public static Rect Move(this Rect rect, Vector2 offset)
	{
		return new Rect(rect.xMin + offset.x, rect.yMin + offset.y, rect.width, rect.height);
	}

	/// <summary>
	/// Bounding box of the rect and the point: (0,0,2,2) with point (3,-1) gives min (0,-1) and max
	/// (3,2), a 3x3 rect.
	/// </summary>
	public static Rect Encompass(this Rect rect, Vector2 point)
	{
		Vector2 min = new Vector2(Mathf.Min(rect.xMin, point.x), Mathf.Min(rect.yMin, point.y));
		Vector2 max = new Vector2(Mathf.Max(rect.xMax, point.x), Mathf.Max(rect.yMax, point.y));
		return new Rect(min, max - min);
	}

	/// <summary>
	/// Bottom sides use yMin and Top sides use yMax; a side not listed throws.
	/// </summary>
	public static Vector2 GetPoint(this Rect rect, UIAnchor.Side side)
	{
		switch(side)
		{
			case UIAnchor.Side.Bottom:
				Vector2 center = rect.center;
				return new Vector2(center.x, rect.yMin);
			case UIAnchor.Side.BottomLeft:
				return rect.min;
			case UIAnchor.Side.BottomRight:
				return new Vector2(rect.xMax, rect.yMin);
			case UIAnchor.Side.Center:
				return rect.center;
			case UIAnchor.Side.Left:
				return new Vector2(rect.xMin, rect.center.y);
			case UIAnchor.Side.Right:
				return new Vector2(rect.xMax, rect.center.y);
			case UIAnchor.Side.Top:
				return new Vector2(rect.center.x, rect.yMax);
			case UIAnchor.Side.TopLeft:
				return new Vector2(rect.xMin, rect.yMax);
			case UIAnchor.Side.TopRight:
				return rect.max;
			default:
				throw new System.NotImplementedException();
		}
	}
}
