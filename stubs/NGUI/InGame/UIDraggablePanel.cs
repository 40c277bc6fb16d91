/*
 * UI toolkit draggable panel: scrolls the contents of a clipped UIPanel by moving the panel and
 * shifting its clip range the other way. ResetPosition brings the contents' top-left corner to the
 * clip area's top-left; RestrictWithinBounds pulls contents that moved out of the clip area back.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	private UIPanel m_panel;

	private UIPanel Panel { get { if (m_panel == null) m_panel = GetComponent<UIPanel>(); return m_panel; } }

	private Rect ClipRect
	{
		get { Vector4 c = Panel.clipRange; return new Rect(c.x - c.z * 0.5f, c.y - c.w * 0.5f, c.z, c.w); }
	}

	public void ResetPosition()
	{
		if (Panel == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Rect clip = ClipRect;
		MoveContents(new Vector2(clip.xMin - b.min.x, clip.yMax - b.max.y));
	}

	public bool RestrictWithinBounds(bool instant)
	{
		if (Panel == null) return false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Rect clip = ClipRect;
		Vector2 offset = new Vector2(Restrict(b.min.x, b.max.x, clip.xMin, clip.xMax, true), Restrict(b.min.y, b.max.y, clip.yMin, clip.yMax, false));
		if (offset == Vector2.zero) return false;
		MoveContents(offset);
		return true;
	}

	// Contents smaller than the clip area stay inside it; larger ones keep the area covered,
	// aligned to the left (x) or top (y) edge.
	private static float Restrict(float min, float max, float clipMin, float clipMax, bool alignMin)
	{
		if (max - min <= clipMax - clipMin)
		{
			if (min < clipMin) return clipMin - min;
			if (max > clipMax) return clipMax - max;
			return 0f;
		}
		if (min > clipMin) return alignMin ? clipMin - min : (max < clipMax ? clipMax - max : clipMin - min);
		if (max < clipMax) return clipMax - max;
		return 0f;
	}

	private void MoveContents(Vector2 delta)
	{
		if (delta == Vector2.zero) return;
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
		Vector4 c = Panel.clipRange;
		Panel.clipRange = new Vector4(c.x - delta.x, c.y - delta.y, c.z, c.w);
	}
}
