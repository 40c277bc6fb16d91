/*
 * Shows the hire cost of the ship crew member selected by the parent selector, and exposes that
 * cost and whether the player can afford it. Both values read the parent's current selection
 * rather than the notified argument.
 */
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCrewHireCostGetter : UIParentSelectorListener<ShipCrewMemberData>
	{
		TextMeshPro m_label;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
		}

		/// <summary>
		/// Returns 0 when the parent has nothing selected.
		/// </summary>
		public int Cost()
		{
			return ParentSelector.SelectedObject != null ? ParentSelector.SelectedObject.HireCost : 0;
		}

		public bool CanAfford()
		{
			// Checked against the same Cost value that the label displays.
			return GameState.PlayerCharacter.CanAfford(Cost());
		}

		protected override void NotifySelectionChanged(ShipCrewMemberData selection)
		{
			if (selection == null)
			{
				m_label.text = string.Empty;
			}
			else
			{
				// The label pairs a fixed caption with the cost formatted as colored money.
				m_label.text = GuiStringTable.Format(2586, GuiStringTable.GetText(3056), GuiStringTable.FormatMoneyColored(Cost()));
			}
		}
	}
}
