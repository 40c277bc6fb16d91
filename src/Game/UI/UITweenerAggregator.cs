/*
 * Plays every tween on its object and below it as one: Play starts them all in one direction,
 * ResetTo puts them at a point, and when the last one finishes OnAllFinished is raised. forward and
 * tweenFactor report the direction and progress of the longest tween.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UITweenerAggregator : OnyxBehavior
	{
		public event Action<UITweenerAggregator> OnAllFinished;

		private readonly List<UITweener> m_tweeners = new List<UITweener>();
		private int m_running;

		public bool forward { get; private set; } = true;

		public float tweenFactor
		{
			get
			{
				UITweener longest = null;
				foreach (UITweener t in Tweeners)
				{
					if (longest == null || t.duration + t.delay > longest.duration + longest.delay)
						longest = t;
				}
				return longest != null ? longest.tweenFactor : 0f;
			}
		}

		private List<UITweener> Tweeners
		{
			get
			{
				if (m_tweeners.Count == 0)
				{
					m_tweeners.AddRange(GetComponentsInChildren<UITweener>(true));
					foreach (UITweener t in m_tweeners)
						t.onFinished += OnTweenerFinished;
				}
				return m_tweeners;
			}
		}

		public void Play(bool forward = true)
		{
			this.forward = forward;
			m_running = Tweeners.Count;
			foreach (UITweener t in Tweeners)
				t.Play(forward);
			if (m_running == 0 && OnAllFinished != null)
				OnAllFinished(this);
		}

		public void ResetTo(float factor)
		{
			foreach (UITweener t in Tweeners)
				t.ResetTo(factor);
		}

		public void SetStyle(UITweener.Style style)
		{
			foreach (UITweener t in Tweeners)
				t.SetStyle(style);
		}

		private void OnTweenerFinished(UITweener tweener)
		{
			if (m_running > 0 && --m_running == 0 && OnAllFinished != null)
				OnAllFinished(this);
		}
	}
}
