/*
 * Every frame, shows the target object only while the current duel's round number is above zero,
 * and hides it otherwise.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
	[ClassTooltip( "Enables or disables the specified object based on whether ship combat has been started." )]
	public class UIShipCombatConditional : OnyxBehavior
	{
		[SerializeField]
		private GameObject m_target;

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			m_target.SetActive( ShipDuelManager.Instance.CurrentState.RoundNumber > 0 );
		}
	}
}
