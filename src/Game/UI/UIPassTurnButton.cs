/*
 * Runs the pass-turn button. Each tactical event start stores the acting character and its
 * real-time timeout, then enables the button with one label or disables it with another. Every
 * frame, while that actor is a controllable party member, the button glows to prompt passing once
 * the actor has no action left. Under a no-pause challenge it also drains a timer fill and
 * disables the button once the timeout passes. Clicking finishes the turn of whoever holds it.
 */
using UnityEngine;
using Onyx;
using TMPro;
using Game.TacticalMode;

namespace Game.UI
{
	public class UIPassTurnButton : OnyxBehavior 
	{
		[SerializeField] private TMP_Text m_nameLabel;
		[SerializeField] private GameObject m_attractGlow;
		[SerializeField] private UIMultiSpriteImageButton m_button;
		[SerializeField] private UISprite m_passTurnSprite;

		// Privates

		private AIController		m_currentActor;
		private float				m_timeOutDuration;

		// Methods

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			TacticalModeManager.OnEventStart.Subscribe(OnEventStart);
		}


		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			TacticalModeManager.OnEventStart.Unsubscribe( OnEventStart );
		}


		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if (m_currentActor != null && PartyManager.IsControllablePartyMember(m_currentActor))
			{
				if ( GameData.GodChallengeGameData.AnyEnabledChallenge( GameData.GodChallengeGameData.CannotPausePredicate ) )
				{
					// The fill runs from 1 down to 0 as the event timer climbs; for example, with
					// a 30-second duration and 12 seconds elapsed the fill is 0.6.
					m_passTurnSprite.fillAmount = (TacticalModeManager.TimedTurnsDuration - SingletonBehavior<TacticalModeManager>.Instance.CurrentEventRealTimer) / TacticalModeManager.TimedTurnsDuration;

					// Activate glow sprite if about time to run out
					if (SingletonBehavior<TacticalModeManager>.Instance.CurrentEventRealTimer > 0 &&
					SingletonBehavior<TacticalModeManager>.Instance.CurrentEventRealTimer < m_timeOutDuration &&
					!m_currentActor.AvailableAction)
					{
						ActivateGlow();
					}

					// Disable if time is expired
					if (SingletonBehavior<TacticalModeManager>.Instance.CurrentEventRealTimer > m_timeOutDuration)
					{
						EnableButton(false);
					}
				}
				else
				{
					if ( !m_currentActor.AvailableAction )
					{
						ActivateGlow();
					}
				}
			}
			else
			{
				ResetState();
			}
		}

		void ActivateGlow()
		{
			m_attractGlow.SetActive(true);
			m_button.SetOverrideHighlighted(true);
		}

		void ResetState()
		{
			m_passTurnSprite.fillAmount = 1;
			m_attractGlow.SetActive(false);
			m_button.SetOverrideHighlighted(false);
		}

		void EnableButton(bool enable)
		{
			// ResetState runs first, so a button that is disabled or re-enabled never keeps the
			// glow or a partly drained fill.
			ResetState();
			m_button.SetEnabled(enable);
			m_nameLabel.text = GuiStringTable.GetText(enable ? 5169 : 2879);
		}

		private void OnEventStart(TacticalEvent obj)
		{
			m_timeOutDuration = obj.TimeOutDurationRealTime;
			m_currentActor = obj.Actor;

			bool enableButton = PartyManager.IsControllablePartyMember(m_currentActor);

			bool isTerrified = false;
			if (m_currentActor != null)
			{
				GameData.AIBehaviorType behaviorType = m_currentActor.Faction.AIController.GetCurrentBehaviorType();
				isTerrified = behaviorType == GameData.AIBehaviorType.Terrified;
			}

			// Only turn events, not other tactical events, enable the button, and an actor whose
			// faction behavior is terrified keeps it disabled.
			EnableButton(!isTerrified && enableButton && obj is TacticalTurnEvent);
		}
		
		/// <summary>
		/// Called when button is clicked.
		/// </summary>
		private void OnClick()
		{
			AIController actor = SingletonBehavior<TacticalModeManager>.Instance.WhoseTurn;
			if (PartyManager.IsControllablePartyMember(actor))
			{
				SingletonBehavior<TacticalModeManager>.Instance.FinishTurn(actor, TacticalMode.PassTurnStyle.UI);
			}
		}
	}
} // Game.UI namespace
