/*
 * Performs a queued weapon-set switch in OnEnter and finishes in that same call. Any current
 * action is marked finished and its decision-tree cooldown starts, but only a
 * SwitchWeaponSetAction changes the equipped set.
 */
using Onyx;

namespace Game.AI
{
	// This state just swaps weapons and ends (assuming it queues back beneath another behavior).
	public class SwitchWeaponSetState : AIState
	{
		protected AIController m_aiController = null;
		protected ActionParams m_actionParams = null;
		
		public SwitchWeaponSetState()
		{
		}
		
		public override void Reset ()
		{
			base.Reset ();
			
			m_aiController = null;
			m_actionParams = null;
		}
		
		public override void OnEnter()
		{
			m_aiController = Owner.GetComponent<AIController>();
			// Requires the parent behavior's params to be ActionParams.
			m_actionParams = ParentBehavior.AIParams as ActionParams;
			
			if ( m_actionParams.CurrentAction != null )
			{
				SwitchWeaponSetAction weaponSetAction = m_actionParams.CurrentAction as SwitchWeaponSetAction;
				if ( weaponSetAction != null )
				{
					m_aiController.Equipment.SelectWeaponSet( weaponSetAction.WeaponSetIndex, true );
				}
				
				m_actionParams.CurrentAction.IsActionFinished = true;
				m_aiController.BeginCooldown( m_actionParams.CurrentAction.DecisionTreeID, m_actionParams.CurrentAction.NodeID );
			}
		
			m_isStateFinished = true;
		}
	}
}
