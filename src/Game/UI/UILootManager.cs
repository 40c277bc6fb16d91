/*
 * The loot window: the contents of a container or, when pickpocketing, of a character's pockets,
 * looted by a party member. Items are dragged out one by one or all taken at once (TakeAll, which the
 * take-all button does for the looter); what doesn't fit stays.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UILootManager : UISingletonHudWindow<UILootManager>
	{
		public UILootManager()
		{
			WindowType = Game.GameData.WindowType.Loot;
		}

		public UIInventoryItemGrid LootGrid;
		public UIMultiSpriteImageButton TakeAllButton;

		/// The contents are another character's pockets (taking is stealing).
		public bool IsPickpocketing;

		public PartyMember Looter { get; private set; }
		public BaseInventory LootInventory { get; private set; }
		public BaseInventory SecondaryInventory { get; private set; }
		public GameObject LootOwner { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// The console's OpenInventory names no looter: then the player takes.
			TakeAllButton.onClick += sender => TakeAll(Looter ? Looter.Inventory : GameState.PlayerCharacter.Inventory);
		}

		public void SetData(PartyMember looter, BaseInventory inventory, BaseInventory secondary, GameObject owner = null)
		{
			Looter = looter;
			LootInventory = inventory;
			SecondaryInventory = secondary;
			LootOwner = owner != null ? owner : (inventory ? inventory.gameObject : null);
			if (LootGrid)
				LootGrid.LoadInventory(inventory);
		}

		/// Moves everything into the target inventory.
		public void TakeAll(BaseInventory target)
		{
			if (LootGrid && LootGrid.Inventory)
				LootGrid.LootAll(target);
			else if (LootInventory && target)
			{
				foreach (Item item in new System.Collections.Generic.List<Item>(LootInventory))
				{
					Item taken = LootInventory.RemoveItem(item);
					Item leftover = taken != null ? target.AddItem(taken) : null;
					if (leftover != null)
						LootInventory.AddItem(leftover);
				}
			}
		}

		protected override bool Hide(bool forced)
		{
			IsPickpocketing = false;
			return base.Hide(forced);
		}
	}
}
