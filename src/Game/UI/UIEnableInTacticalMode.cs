/*
 * Each frame, activates m_enable and deactivates m_disable when tactical mode is on (and, with
 * m_inCombatOnly set, the game is in combat), and swaps them otherwise. Either object may be left
 * unassigned.
 */
using UnityEngine;
using Onyx;
using Game.UI;

namespace Game.UI
{
	public class UIEnableInTacticalMode : OnyxBehavior
	{
		[SerializeField]
		private GameObject m_enable;

		[SerializeField]
		private GameObject m_disable;

		[SerializeField, Tooltip( "If set, only considers tactical mode enabled during combat." )]
		private bool m_inCombatOnly = true;

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			bool enable = TacticalModeManager.IsTacticalModeEnabled && ( !m_inCombatOnly || GameState.InCombat );
			if ( m_enable != null )
			{
				m_enable.SetActive( enable );
			}
			if ( m_disable != null )
			{
				m_disable.SetActive( !enable );
			}
		}
	}


} //end namespace Game.UI
