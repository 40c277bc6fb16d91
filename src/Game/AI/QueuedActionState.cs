using Onyx;
using UnityEngine;

namespace Game.AI
{
	// This state just swaps in a behavior that reevaluates and ignores the queued actions.
	public class QueuedActionState : AIState
	{
		private AIController m_aiController = null;
		
		public QueuedActionState()
		{
		}
		
		public override void Reset ()
		{
			base.Reset ();
			
			m_aiController = null;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			m_aiController = Owner.GetComponent<AIController>();
			
			if ( m_aiController != null )
			{
				var aiParams = m_params as ActionParams;
				var castAction = aiParams.CurrentAction as CastAction;
				if ( castAction != null )
				{
					// Make sure, the castable still can be cast.
					// Actions are validated before, but the situation may have changed.
					// Besides this is a preventing NPCs of endless casting attempts!
					if ( castAction.Ability.UsesLeft() <= 0 )
					{
						m_isStateFinished = true;
						return;
					}
					
					Consumable consumable = castAction.Ability.ConsumableOrigin;
					if ( consumable != null && consumable.Location == Item.ItemLocation.Destroyed )
					{
						m_isStateFinished = true;
						return;
					}
				}
				
				AIBehavior behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction( m_aiController, aiParams.CurrentAction, aiParams.CurrentAction.ShouldForceTarget );
				ReplaceBehavior( behavior );
			}
			else
			{
				m_isStateFinished = true;
			}
		}
		
		private void ReplaceBehavior( AIBehavior newBehavior )
		{
			m_aiController.BehaviorStack.QueueBehaviorAtTop( newBehavior );
			m_isStateFinished = true;
		}
	}
}
