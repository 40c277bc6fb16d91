/*
 * Drives the delay-turn button in tactical mode. A turn-start event records the actor and enables
 * the button for controllable party members. After that, the button stays enabled each frame only
 * while that actor is a party member the manager lets delay. Clicking delays whoever holds the
 * turn, and hovering switches the turn-order preview between a delayed turn and a normal next
 * turn.
 */
using UnityEngine;
using Onyx;

using TMPro;
using Game.TacticalMode;

namespace Game.UI
{
	public class UIDelayTurnButton : OnyxBehavior 
	{
		[SerializeField]	private UIMultiSpriteImageButton m_button;

		// Privates

		private AIController		m_actor;

		// Methods

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			TacticalModeManager.OnTurnStart.Subscribe(OnTurnStart);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			TacticalModeManager.OnTurnStart.Unsubscribe(OnTurnStart);
		}


		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// This per-frame check replaces, on the next update, the enabled state set in
			// OnTurnStart.
			m_button.SetEnabled(m_actor != null && m_actor.PartyMember != null && SingletonBehavior<TacticalModeManager>.Instance.GetCanDelayTurn(m_actor));
		}

		private void OnTurnStart(AIController obj)
		{
			bool enabled =	PartyManager.IsControllablePartyMember(obj);
			m_actor = obj;
			m_button.SetEnabled(enabled);
		}
		
		/// <summary>
		/// Called when button is clicked.
		/// </summary>
		private void OnClick()
		{
			AIController actor = SingletonBehavior<TacticalModeManager>.Instance.WhoseTurn;
			if (PartyManager.IsControllablePartyMember(actor))
			{
				SingletonBehavior<TacticalModeManager>.Instance.DelayTurn(actor, TacticalMode.PassTurnStyle.UI);
			}
		}

		private void OnHover(bool over)
		{
			if (m_actor != null &&
				PartyManager.IsControllablePartyMember(m_actor) &&
				SingletonBehavior<TacticalModeManager>.Instance.GetCanDelayTurn(m_actor))
			{
				if (over)
				{
					TacticalEvent ev = SingletonBehavior<TacticalModeManager>.Instance.GetLastEventInRound();
					if (ev != null)
					{
						float initDelay = ev.InitiativeDelay;
						// Previews the actor one initiative step after the round's last event; for
						// example, a last delay of 7 previews at 8. With no event in the round, no
						// preview is made.
						SingletonBehavior<TacticalModeManager>.Instance.CreateDelayedTurnPreview(m_actor, initDelay + 1);
					}
				}
				else
				{
					SingletonBehavior<TacticalModeManager>.Instance.CreateNextTurnPreview(m_actor, 0);
				}
			}
		}
	}
} // Game.UI namespace
