/*
 * Shows the current duel round number in the sibling TextMeshPro. It replays every UITweener on
 * the object whenever the round changes or the object is enabled. A round of 0 or less shows empty
 * text.
 */
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	[RequireComponent( typeof( TextMeshPro ) )]
	public class UIShipCombatRoundLabel : OnyxBehavior
	{
		private TextMeshPro m_label;
		private int m_lastRound;
		private UITweener[] m_tweeners;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
			m_tweeners = GetComponents<UITweener>();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UpdateLabel();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// Polled each frame against m_lastRound, so the text and tweens refresh only when the
			// round changes.
			if ( m_lastRound != ShipDuelManager.Instance.CurrentState.RoundNumber )
			{
				UpdateLabel();
			}
		}

		private void UpdateLabel()
		{
			m_label.text = ShipDuelManager.Instance.CurrentState.RoundNumber > 0 ? ShipDuelManager.Instance.CurrentState.RoundNumber.ToStringObfuscate() : string.Empty;
			m_lastRound = ShipDuelManager.Instance.CurrentState.RoundNumber;

			foreach ( UITweener tweener in m_tweeners )
			{
				// Each tween is reset before playing, so the animation restarts from its beginning
				// on every update.
				tweener.ResetToStart();
				tweener.Play( true );
			}
		}
	}
}
