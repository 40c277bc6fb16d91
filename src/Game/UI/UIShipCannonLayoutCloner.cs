/*
 * Prunes the cloned ship layout under this object down to cannon content. Crew slots other than
 * cannoneers, and upgrade slots that are not cannon slots, are destroyed. Each remaining non-crew
 * item gets a copy of the widget object matching its cannon side. The base setup runs after this
 * pruning.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Clones in the ship equipment layout for the selected ship as a child. Only keeps cannons and cannoneers.")]
	public class UIShipCannonLayoutCloner : UIShipLayoutCloner
	{
		[SerializeField]
		private GameObject m_foreCannonWidgets;
		[SerializeField]
		private GameObject m_starboardCannonWidgets;
		[SerializeField]
		private GameObject m_aftCannonWidgets;
		[SerializeField]
		private GameObject m_portCannonWidgets;

		protected override void SetUpClone()
		{
			// Passing true includes inactive children, so hidden slots are pruned as well.
			UIInventoryGridItem[] childUIItems = GetComponentsInChildren<UIInventoryGridItem>(true);
			for (int i = 0; i < childUIItems.Length; i++)
			{
				var childUi = childUIItems[i];
				if (childUi.ShipCrewSlot != ShipCrewJobType.None)
				{
					// keep only cannoneers
					if (childUi.ShipCrewSlot != ShipCrewJobType.Cannoneer)
					{
						ResourceManager.DestroyGameObject(childUi.gameObject);
					}
				}
				else if (childUi.ShipUpgradeSlot != ShipUpgradeSlotType.None && !childUi.ShipUpgradeSlot.IsCannonSlot())
				{
					// keep only cannons
					ResourceManager.DestroyGameObject(childUi.gameObject);
				}
				else
				{
					// Reached for cannon slots and for items with neither a crew slot nor an
					// upgrade slot. The latter get no widget, because GetPrefabForSlot returns
					// null for any type other than the four cannon sides, for example None.
					var cannonPrefab = GetPrefabForSlot(childUi.GetShipUpgradeSlotKey());
					if (cannonPrefab != null)
					{
						var cannon = Instantiate(cannonPrefab, childUi.transform);
						// Resets the transform so the copy sits at the item's centre at the item's
						// scale, whatever local transform the source object carries.
						cannon.transform.localPosition = Vector3.zero;
						cannon.transform.localScale = Vector3.one;
					}
				}
			}

			base.SetUpClone();
		}

		/// <summary>
		/// Maps each of the four cannon sides to its serialized widget object; each field may
		/// itself be unassigned, which also yields null.
		/// </summary>
		private GameObject GetPrefabForSlot(ShipUpgradeSlotKey slot)
		{
			if (slot.Type == ShipUpgradeSlotType.CannonsAft)
			{
				return m_aftCannonWidgets;
			}
			else if (slot.Type == ShipUpgradeSlotType.CannonsFore)
			{
				return m_foreCannonWidgets;
			}
			else if (slot.Type == ShipUpgradeSlotType.CannonsPort)
			{
				return m_portCannonWidgets;
			}
			else if (slot.Type == ShipUpgradeSlotType.CannonsStarboard)
			{
				return m_starboardCannonWidgets;
			}
			return null;
		}
	}
}
