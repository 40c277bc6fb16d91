/*
 * UI toolkit panel: groups the widgets below it, fades them all with one alpha (raising
 * OnAlphaChanged) and can clip them to a rectangle (clipRange: centre x, y and size z, w). In the
 * game's layout it is a container whose clip rectangle anchors and stretches follow. Enumerating
 * it gives the widgets it draws: those below it with no nearer panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.UI;
using UnityEngine;

public class UIPanel : UILayoutComponent, IEnumerable<UIWidget>
{
	/// The clipping kinds, named as the debug dump names them.
	public static class ClippingMethod
	{
		public const UIDrawCall.Clipping None = UIDrawCall.Clipping.None;
	}

	public static bool ClippingDebug;

	[SerializeField] private float m_alpha = 1f;
	[SerializeField] private UIDrawCall.Clipping m_clipping = UIDrawCall.Clipping.None;
	[SerializeField] private Vector4 m_clipRange = Vector4.zero;

	public event Action<UIPanel, float> OnAlphaChanged;

	public override bool IsLayout { get { return false; } }

	public float alpha
	{
		get { return m_alpha; }
		set
		{
			float a = Mathf.Clamp01(value);
			if (a == m_alpha) return;
			m_alpha = a;
			OnAlphaChanged?.Invoke(this, a);
		}
	}

	public UIDrawCall.Clipping clipping
	{
		get { return m_clipping; }
		set
		{
			if (m_clipping == value) return;
			m_clipping = value;
			IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencySizeAndPosition);
		}
	}

	public Vector4 clipRange
	{
		get { return m_clipRange; }
		set
		{
			if (m_clipRange == value) return;
			m_clipRange = value;
			IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencySizeAndPosition);
		}
	}

	public override void Reposition() { }

	/// Widgets are not drawn here, so there are no draw calls to rebuild.
	public void Refresh() { }

	public IEnumerator<UIWidget> GetEnumerator()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			if (w.GetComponentInParent<UIPanel>(true) == this) yield return w;
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
