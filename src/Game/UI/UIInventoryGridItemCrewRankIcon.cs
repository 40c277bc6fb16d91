/*
 * Copies into the attached sprite the rank icon of the crew member held in the parent slot. The
 * icon comes from the member's job level for a job type. That job type is normally the slot's own
 * crew slot. Under a ship management manager, a nonzero global crew filter overrides it. Non-crew
 * or empty slots hide the sprite.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("The attached sprite shows the equipped crewman's rank in the parent's position.")]
	[RequireComponent(typeof(UISprite))]
	public class UIInventoryGridItemCrewRankIcon : UIInventoryGridItemDependentBehavior
	{
		private UISprite m_sprite;

		private bool m_useGlobalFilter = true;

		protected override void OnyxAwake()
		{
			// The sprite is fetched before base awake, since base awake reloads and UpdateSprite
			// writes to it.
			m_sprite = GetComponent<UISprite>();
			// The Unity object converts to bool, so only widgets under a ship management manager
			// follow the global filter. That is decided once at awake.
			m_useGlobalFilter = GetComponentInParent<UIShipManagementManager>();
			if (m_useGlobalFilter)
			{
				UIInventoryShipCrewFilter.OnCurrentFilterChanged.Subscribe(OnShipCrewFilterChanged);
			}
			base.OnyxAwake();
		}

		protected override void OnyxDestroy()
		{
			UIInventoryShipCrewFilter.OnCurrentFilterChanged.Unsubscribe(OnShipCrewFilterChanged);
			base.OnyxDestroy();
		}

		private void OnShipCrewFilterChanged(Game.GameData.ShipCrewJobType jobType)
		{
			UpdateSprite();
		}

		protected override void Reload(UIInventoryBaseGridItem gridItem)
		{
			base.Reload(gridItem);
			UpdateSprite();
		}

		private void UpdateSprite()
		{
			UIInventoryGridItem inventoryItem = ParentGridItem as UIInventoryGridItem;
			UIInventoryGridReferenceItem referenceItem = ParentGridItem as UIInventoryGridReferenceItem;
			// The inventory item is tried first, with the reference item as the fallback.
			Item item = ((inventoryItem != null) ? inventoryItem.Item : null) ?? ((referenceItem != null) ? referenceItem.ItemReference : null);
			if (item is ShipCrewMember shipCrewMember)
			{
				Game.GameData.ShipCrewJobType shipCrewSlot = ParentGridItem.ShipCrewSlot;
				// A filter value of zero leaves the slot's own job type in use.
				if (m_useGlobalFilter && UIInventoryShipCrewFilter.CurrentFilter != 0)
				{
					shipCrewSlot = UIInventoryShipCrewFilter.CurrentFilter;
				}
				shipCrewMember.GetJobLevel(shipCrewSlot).GetSpriteIcon().CopyDataToSprite(m_sprite);
				m_sprite.alpha = 1f;
			}
			else
			{
				m_sprite.alpha = 0f;
			}
		}
	}
}
