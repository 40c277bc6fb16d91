/*
 * Base for labels that count toward a changing number. Each frame OnyxUpdate compares CurrentValue
 * with the last seen value, and on a change starts an eased tween and replays sibling UITweeners.
 * The tween then advances in real time while UpdateText rewrites the label. Enabling snaps
 * straight to the current value.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent( typeof( TextMeshPro ) )]
	public abstract class UITickerNumber : OnyxBehavior
	{
		public abstract float CurrentValue { get; }

		[Tooltip("The duration of the value tween, in seconds.")]
		public float TweenDuration = 1.2f;
		protected TextMeshPro m_label;

		private float m_lastValue = 0;
		private float m_tweenFrom;
		private float m_tweenProgress;
		private float m_tweenTo;
		private UITweener[] m_tweeners;

		/// <summary>
		/// Eases out quadratically from m_tweenFrom to m_tweenTo as m_tweenProgress goes from 0 to
		/// 1.
		/// </summary>
		public float DisplayedValue { get { return ( m_tweenTo - m_tweenFrom ) * Onyx.Math.EaseOutQuad( m_tweenProgress ) + m_tweenFrom; } }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
			m_tweeners = GetComponents<UITweener>();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			m_tweenFrom = m_lastValue;
			m_lastValue = CurrentValue;
			m_tweenTo = m_lastValue;
			m_tweenProgress = 1;

			UpdateText();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if ( m_lastValue != CurrentValue )
			{
				// StartTween must run before m_lastValue changes, as it takes the old value as the
				// start; a change mid-tween restarts from the previous target, not the shown
				// value.
				StartTween();
				m_lastValue = CurrentValue;
			}

			if ( m_tweenProgress < 1 )
			{
				// Unscaled time keeps counting while the game is paused; with TweenDuration 1.2 a
				// tween lasts 1.2 real seconds.
				m_tweenProgress = Mathf.Clamp01( m_tweenProgress + Time.unscaledDeltaTime / TweenDuration );
				UpdateText();
			}
		}

		private void StartTween()
		{
			if ( m_tweeners != null )
			{
				foreach ( var tweener in m_tweeners )
				{
					tweener.ResetToStart();
					tweener.Play( true );
				}
			}

			m_tweenFrom = m_lastValue;
			m_tweenTo = CurrentValue;
			m_tweenProgress = 0;
		}

		protected virtual void UpdateText()
		{
            if (GodChallengeGameData.DoObfuscateNumbers)
            {
                m_label.text = GuiStringTable.ObfuscatedValue();
            }
            else if (float.IsPositiveInfinity(DisplayedValue))
			{
				m_label.text = '\u221E'.ToString();
			}
			else if (float.IsNegativeInfinity(DisplayedValue))
			{
				m_label.text = "-" + '\u221E'.ToString();
			}
			else
			{
				m_label.text = FloatUtils.ToStringObfuscate( DisplayedValue, "#0" );
			}
		}
	}
}
