// Stands in for the UI toolkit's tweens: UITweener (a factor run from 0 to 1 over `duration`, advanced each frame from Time) and the transform tweens.
using System;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public Action<UITweener> onFinished;

	float m_factor, m_sign = 1f, m_startTime = -1f;

	public float tweenFactor => m_factor;
	public AnimationOrTween.Direction direction => m_sign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward;

	public void SetStyle(Style value) { style = value; }

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// In this stub the factor reaches OnUpdate only clamped to 0..1, so every tween runs linearly;
	/// NGUI's own UITweener first shapes the factor by the tween's easing method and animation
	/// curve before OnUpdate sees it.
	/// </summary>
	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected virtual void Update()
	{
		float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (m_startTime < 0f) m_startTime = now + delay;
		if (now < m_startTime) return;
		float step = duration > 0f ? (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / duration : 1000f;
		m_factor += step * m_sign;
		if (style == Style.Loop && m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
		else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
		{
			m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
			m_factor = Mathf.Clamp01(m_factor);
			m_sign = -m_sign;
		}
		if (style == Style.Once && (m_factor >= 1f && m_sign > 0f || m_factor <= 0f && m_sign < 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			enabled = false;
			onFinished?.Invoke(this);
		}
		else Sample(m_factor, false);
	}

	/// Plays towards 1 (forward) or back towards 0 from the current factor.
	public void Play(bool forward = true)
	{
		m_sign = forward ? 1f : -1f;
		m_startTime = -1f;
		enabled = true;
	}

	/// Rewinds to the start of the current direction and shows it.
	public void ResetToStart() { ResetTo(m_sign < 0f ? 1f : 0f); }

	public void ResetTo(float factor)
	{
		m_factor = Mathf.Clamp01(factor);
		m_startTime = -1f;
		Sample(m_factor, false);
	}

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.m_factor = 0f;
		comp.m_sign = 1f;
		comp.m_startTime = -1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }
}
