/*
 * UI toolkit colour tween: blends the colour of the widget on its object from `from` to `to`.
 */
using Game.UI;
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get { IUIWidget w = GetComponent<IUIWidget>(); return w != null ? w.color : Color.black; }
		set { IUIWidget w = GetComponent<IUIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }
}
