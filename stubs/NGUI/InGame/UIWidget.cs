/*
 * UI toolkit widget base: colour, alpha, depth and pivot of a piece of UI whose size is its local
 * scale times its relative size. It takes part in the game's layout as a source: when its local
 * scale or position changes it marks its dependents dirty for Size or Position.
 */
using System;
using Game.UI;
using Onyx;
using UnityEngine;

public abstract class UIWidget : UILayoutComponent, IUIWidget
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private Pivot m_pivot = Pivot.Center;
	[SerializeField] private int m_depth;

	private Vector3 m_oldLocalScale, m_oldLocalPosition;

	public override bool IsLayout { get { return false; } }

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public int depth
	{
		get { return m_depth; }
		set { m_depth = value; }
	}

	public Pivot pivot
	{
		get { return m_pivot; }
		set
		{
			if (m_pivot == value) return;
			m_pivot = value;
			IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Position);
		}
	}

	public IUIWidgetPivot UIPivot
	{
		get { return (IUIWidgetPivot)Enum.Parse(typeof(IUIWidgetPivot), m_pivot.ToString()); }
		set { pivot = (Pivot)Enum.Parse(typeof(Pivot), value.ToString()); }
	}

	public virtual Material material { get; set; }

	/// Size in local units before the transform's scale; most widgets are one unit square.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	public Vector2 GetRelativeSize() { return relativeSize; }

	/// Where the widget's top-left corner sits relative to its pivot, in relative-size units.
	public Vector2 GetOffset() { return GetPivotOffset(m_pivot, relativeSize); }

	/// The top-left corner of a box of the given size, seen from the given pivot (y points up).
	public static Vector2 GetPivotOffset(Pivot p, Vector2 size)
	{
		float x = (p == Pivot.Top || p == Pivot.Center || p == Pivot.Bottom) ? -0.5f : (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? -1f : 0f;
		float y = (p == Pivot.Left || p == Pivot.Center || p == Pivot.Right) ? 0.5f : (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 1f : 0f;
		return new Vector2(x * size.x, y * size.y);
	}

	public virtual Vector4 GetPadding() { return Vector4.zero; }

	public Transform ToWorld() { return transform; }

	public UIBoundsParent ContainedBy { get { return GetComponentInParent<UIBoundsParent>(); } }

	public override void Reposition() { }

	/// Rounds position and scale to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 p = t.localPosition, s = t.localScale;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
		t.localScale = new Vector3(Mathf.Max(1f, Mathf.Round(s.x)), Mathf.Max(1f, Mathf.Round(s.y)), 1f);
	}

	protected override void OnyxEnable()
	{
		m_oldLocalScale = transform.localScale;
		m_oldLocalPosition = transform.localPosition;
		base.OnyxEnable();
	}

	protected override void OnyxLateUpdate()
	{
		base.OnyxLateUpdate();
		Transform t = transform;
		DependencyTypeFlags flags = 0;
		if (t.localScale != m_oldLocalScale) { flags |= DependencyTypeFlags.Size; m_oldLocalScale = t.localScale; }
		if (t.localPosition != m_oldLocalPosition) { flags |= DependencyTypeFlags.Position; m_oldLocalPosition = t.localPosition; }
		if (flags != 0) IUILayoutExtender.SetDirty(this, 0, flags);
	}
}
