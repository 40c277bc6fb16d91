/*
 * Fills a text label with the name and duration of one inspector-chosen ship duel action for the
 * ship selected by the parent selector. The label is cleared when no ship is selected.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Class to gather the duration of a selected action for a specific ship.
	/// </summary>
	[ClassTooltip("Gets the duration of a particular action for the selected ship.")]
	public class UIShipActionDurationGetter : UIParentSelectorListener<ShipConfiguration>
	{
		/// <summary>
		/// Action whose duration is shown; it defaults to TurnReverse.
		/// </summary>
		[SerializeField] ShipDuelActionType m_action = ShipDuelActionType.TurnReverse;

		TMP_Text m_label;

		#region Setup
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TMP_Text>();
		}
		#endregion

		#region Event Handlers
		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			string actionName;
			if (m_action == ShipDuelActionType.TurnPort || m_action == ShipDuelActionType.TurnStarboard)
			{
				// Port and starboard turns share one generic label instead of their own history
				// names.
				actionName = GuiStringTable.GetText(4648);
			}
			else
			{
				actionName = UIShipDuelActionHistoryItem.GetDisplayName(m_action);
			}
			// The action name and the ship's duration string fill a shared two-part label format.
			m_label.text = selection == null ? string.Empty : GuiStringTable.Format(2586, actionName, selection.ShipData.GetActionDurationString(m_action, true));
		}
		#endregion
	}
}
