using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class SelectActionState : AIState
	{
		private AIController m_aiController;
		private float m_waitForStealthTimer;
		
		public SelectActionState()
		{
		}
		
		public override void Reset()
		{
			m_aiController = null;
			m_waitForStealthTimer = 0.0f;
			
			base.Reset();
		}
		
		public override void OnFirstUpdate()
		{
			m_aiController = Owner.GetComponent<AIController>();
			m_aiController.UpdateMustDieForCombatToEnd();
			
			if ( m_aiController.IsInvisible || Stealth.IsInStealthMode( Owner ) )
			{
				// Wait a bit before performing actions if the characters has entered stealth!
				m_waitForStealthTimer = Game.GameData.GlobalGameSettingsGameData.Instance.InvisibleWaitTime;
			}
			else
			{
				SelectAction();
			}
		}
		
		public override void Update()
		{
			if ( m_waitForStealthTimer > 0.0f )
			{
				m_waitForStealthTimer -= Time.deltaTime;
				
				if ( m_waitForStealthTimer < 0.0f || ( !m_aiController.IsInvisible && !Stealth.IsInStealthMode( Owner ) ) )
				{
					// Wait is over or stealth is gone now ... select action!
					SelectAction();
					m_waitForStealthTimer = 0.0f;
				}
			}
			else
			{
				m_isStateFinished = true;
			}
		}
		
		public override void OnTurnStart()
		{
			// Pass the turn if we're stunned.
			// Raise menu events before changing states.
			base.OnTurnStart();
			
			ValidateRequestForHelp();
		}
		
		private void ValidateRequestForHelp()
		{
			// NPCs may be locked down, loose sight, or be busy. In this case, clear out help request.
			var aiParams = m_params as PreparingToActParams;
			if ( aiParams != null && ( aiParams.RequestHelpOrigin != null ) )
			{
				Mover mover = Owner.GetComponent<Mover>();
				if ( mover.CannotMove )
				{
					// Not in tactical combat - the player is unstunable, so these just deal with AI.
					// AI NPC Face-to-Face is also not a thing, so don't perform any special checks.
					if ( !TacticalModeManager.IsInTacticalCombat( m_aiController ) )
					{
						aiParams.RequestHelpOrigin = null;
					}
					//  In tactical combat, if the character was unable to stand last turn - pass turn to center stunned NPCs.
					else if ( TacticalModeManager.Instance.WhoseTurn == m_aiController )
					{
						aiParams.RequestHelpOrigin = null;
						m_aiController.PassTurnIfNPC();
					}
				}
			}
		}
		
		private void SelectAction()
		{
			Game.GameData.AISelectActionComponent comp = AIStateData.Component as Game.GameData.AISelectActionComponent;
			PreparingToActParams aiParams = m_params as PreparingToActParams;
			
			if ( aiParams == null )
			{
				return;
			}
			
			Action currentAction = AIActionSelection.SelectAction( m_aiController, comp.ReevaluatePrimaryAttack, false );
			aiParams.FreeActions();
			aiParams.CurrentAction = currentAction;
			
			ValidateRequestForHelp();
		}
	}
}
