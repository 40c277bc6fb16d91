/*
 * Opens the HUD ship status window in ViewStatus mode when clicked.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Shows the status window for the specified ship when clicked.")]
	public class UIShipStatusWindowTrigger : OnyxBehavior
	{
		[Tooltip("The ship to load into the window.")]
		public ShipDuelParticipant Participant;

		private void OnClick()
		{
			UISingletonHudWindow<UIShipStatusManager>.Instance.ShowWindow(UIShipStatusManager.ShipStatusMode.ViewStatus);
		}
	}
}
