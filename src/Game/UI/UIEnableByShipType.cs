/*
 * Shows m_target only while the parent selector's ship has ShipType equal to m_shipType, and hides
 * it when nothing is selected.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Enables or disables an object based on the type of the selected Ship.")]
	public class UIEnableByShipType : UIParentSelectorListener<ShipConfiguration>
	{
		[SerializeField]
		private ShipType m_shipType;

		[Tooltip("The object to enable or disable.")]
		[SerializeField]
		private GameObject m_target;

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			m_target.SetActive(selection != null && selection.ShipData.ShipType == m_shipType);
		}
	}
}
