/*
 * An inventory with unlimited stacking and capacity that sends some item kinds elsewhere: currency
 * goes into the player character's money, ship supplies into the ship manager's supply counts,
 * ships are acquired through the ship manager, and crew passed to the logging add methods go to
 * the player character's inventory. Other items fall through to BaseInventory, and quest items
 * also set HasNewQuestItem until ResetNew clears it. Counts and removals for currency and supplies
 * are worked out from those outside totals, with removals returning a freshly allocated item.
 * Binary saves write the base inventory's version and data, then the quest flag.
 */
using System;
using System.IO;

using Onyx;

using UnityEngine;

using Game.GameData;

namespace Game
{
	[System.Serializable]
	public class StashInventory : BaseInventory
	{
		public static readonly System.Guid TypeID = new System.Guid("3368e852-b96e-4b7b-abcb-ce9f3a0a41de");

		public const int SaveVersion = 1;

		// Persistent data is private so it must go through accessors
		[HideInInspector]
		private PersistentData m_persistentStashInventory = new PersistentData();

		/// <summary>
		/// Set by Load and used only to pick the loader for that version.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion = 0;


		public StashInventory()
			: base()
		{
		}


		public override System.Guid GetTypeID()
		{
			return TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		public bool HasNewQuestItem
		{
			get
			{
				return m_persistentStashInventory.HasNewQuestItem;
			}
			set
			{
				m_persistentStashInventory.HasNewQuestItem = value;
			}
		}


		[System.Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public bool HasNewQuestItem;
		}


		public override void Save(BinaryWriter writer)
		{
			// base.GetSaveVersion is needed because GetSaveVersion is overridden here;
			// LoadVersion1 reads this value back and hands it to base.Load.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());

			// BaseInventory data
			base.Save(writer);

			// StashInventory data
			PersistentUtils.WriteBool(writer, m_persistentStashInventory.HasNewQuestItem);						
		}

		/// <summary>
		/// No versions are written here, and LoadJson reads nothing back.
		/// </summary>
		public override void SaveJson(System.Text.StringBuilder writer)
		{
			// BaseInventory data
			base.SaveJson(writer);

			// StashInventory data
			PersistentUtils.WriteJsonBool(writer, "HasNewQuestItem", m_persistentStashInventory.HasNewQuestItem);
		}

		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;

			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					// Only version 1 is accepted; any other version throws.
					throw new Exception("Invalid version number " + version + " passed into StashInventory.");
			}
		}

		/// <summary>
		/// Leaves both the base inventory data and HasNewQuestItem unchanged.
		/// </summary>
		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Reads in the order Save writes: base version, base data, then the quest flag.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			// BaseInventory data
			int baseInventoryDataVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, baseInventoryDataVersion);

			// StashInventory data
			m_persistentStashInventory.HasNewQuestItem = PersistentUtils.ReadBool(reader);			
		}

		public override bool InfiniteStacking
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Paired with InfiniteStacking, the stash has no limit on item count.
		/// </summary>
		public override OnyxInt GetMaxItems()
		{
			return OnyxInt.PositiveInfinity;
		}

		public void ResetNew()
		{
			HasNewQuestItem = false;
		}

		/// <summary>
		/// Crew items are handed off whole, including their logging, to the player inventory.
		/// Otherwise the logged count is what actually went in: adding 10 with a leftover stack of
		/// 3 logs 7, and the leftover, or null, is returned.
		/// </summary>
		public Item AddItemsAndLog(ItemGameData newItem, OnyxInt addCount)
		{
			if (newItem.IsOfType(ItemType.ShipCrew))
			{
				return GameState.PlayerCharacter.Inventory.AddItemsAndLog(newItem, addCount);
			}
			else
			{
				// Flags the crafting UI for a recache on every non-crew add, even one where
				// nothing fits.
				UI.UICraftingManager.Instance.NeedsRecache = true;

				// Add it to our inventory
				Item leftOver = AddItems(newItem, addCount);

				OnyxInt itemCountDifference = addCount;
				if (leftOver != null)
				{
					itemCountDifference -= leftOver.StackSize;
				}

				// Log it
				Scripts.LogItemGet(newItem, itemCountDifference, true);

				// Return the left overs
				return leftOver;
			}
		}

		/// <summary>
		/// Both branches log a count of 1 whatever the item's stack size; the crew branch passes
		/// false as the last log argument and the stash branch passes true.
		/// </summary>
		public Item AddItemAndLog(Item newItem)
		{
			if (newItem.ItemData.IsOfType(ItemType.ShipCrew))
			{
				// Add it to the player's inventory
				Item left = GameState.PlayerCharacter.Inventory.AddItem(newItem);

				// Log it
				Scripts.LogItemGet(newItem.ItemData, 1, false);

				// Return the left overs
				return left;
			}
			else
			{
				UI.UICraftingManager.Instance.NeedsRecache = true;

				// Add it to our inventory
				Item left = AddItem(newItem);

				// Log it
				Scripts.LogItemGet(newItem.ItemData, 1, true);

				// Return the left overs
				return left;
			}
		}

		/// <summary>
		/// Null or empty data counts as 0. Currency counts as money divided by the currency's
		/// value, where a non-positive value gives PositiveInfinity; for example 500 money at value
		/// 100 counts as 5.
		/// </summary>
		public override OnyxInt GetItemCount(ItemGameData itemType)
		{
			if (Onyx.DataObject.IsNullOrEmpty(itemType))
			{
				return 0;
			}

			if (itemType.IsCurrency)
			{
				OnyxInt value = itemType.Value;
				if (value <= 0)
				{
					return OnyxInt.PositiveInfinity;
				}

				return GameState.PlayerCharacter.Inventory.Money / value;
			}
			else if (itemType.IsOfType(ItemType.ShipSupply))
			{
				ShipSupplyItemComponent shipSupply = itemType.GetComponent<ShipSupplyItemComponent>();
				OnyxInt supplyLevel = ShipManager.Instance.GetCurrentSupplyCount(shipSupply.SupplyType);

				OnyxInt value = shipSupply.SupplyValue;
				// Unlike currency, a non-positive SupplyValue counts as 0 rather than infinity.
				if (value <= 0)
				{
					return 0;
				}

				return supplyLevel / value;
			}
			else
			{
				return base.GetItemCount(itemType);
			}
		}

		// Returns an int representing how many items we can add, -1 if there is no more room.
		public override OnyxInt CanAddItem(Item item, bool isSwap = false)
		{
			// A null item reports unlimited room.
			if (item == null)
			{
				return OnyxInt.PositiveInfinity;
			}

			if (item.ItemData.IsCurrency)
			{
				// We can always add currency
				return OnyxInt.PositiveInfinity;
			}
			else if (item.ItemData.IsOfType(ItemType.ShipSupply))
			{
				ShipSupplyItemComponent shipSupply = item.ItemData.GetComponent<ShipSupplyItemComponent>();
				OnyxInt currentSupplyCount = ShipManager.Instance.GetCurrentSupplyCount(shipSupply.SupplyType);
				OnyxInt maxSupplyCount = ShipManager.Instance.ActiveShipType.GetMaxSupply(shipSupply.SupplyType);
				// Room is the ship's max supply minus its current supply, for example 100 minus 60
				// gives 40.
				return maxSupplyCount - currentSupplyCount;
			}

			return base.CanAddItem(item, isSwap);
		}

		public override Item AddItem(Item newItem, int forceSlot, StackBehavior stackBehavior)
		{
			if (newItem == null)
			{
				return null;
			}

			// Currency never enters the slots: money rises by the item's value, the item is
			// destroyed, and null means nothing is left over.
			if (newItem.ItemData.IsCurrency)
			{
				GameState.PlayerCharacter.Inventory.Money += newItem.GetValue();
				newItem.Destroy();

				CallObtainedScripts(newItem);
				return null;
			}
			else if (newItem.ItemData.IsOfType(ItemType.ShipSupply))
			{
				ShipSupplyItemComponent shipSupply = newItem.ItemData.GetComponent<ShipSupplyItemComponent>();
				OnyxInt availableSpace = ShipManager.Instance.AdjustSupplyCount(shipSupply.SupplyType, newItem.StackSize * shipSupply.SupplyValue);

				OnyxInt countAdded = availableSpace / shipSupply.SupplyValue;
				if (countAdded >= newItem.StackSize)
				{
					return newItem;
				}
				else
				{
					Item leftOver = newItem.SplitStack(countAdded);
					CallObtainedScripts(newItem);

					newItem.Destroy();
					return leftOver;
				}
			}
			else if (newItem.ItemData.IsOfType(ItemType.Ship))
			{
				// Ships are acquired through the ship manager and destroyed rather than stored,
				// and null is returned.
				ShipItemComponent shipData = newItem.ItemData.GetComponent<ShipItemComponent>();
				ShipManager.Instance.AcquireShip(shipData.Ship);

				newItem.Destroy();
				return null;
			}
			else if (newItem.ItemData.IsQuestItem)
			{
				// Mark that we have a new quest item
				HasNewQuestItem = true;
			}

			// Quest items reach here with the flag already set, even if the base add then leaves
			// some behind.
			return base.AddItem(newItem, forceSlot, stackBehavior);
		}


		public override Item RemoveItems(ItemGameData itemData, OnyxInt quantity)
		{
			// Null or empty data, or a zero or negative quantity, returns null and changes
			// nothing.
			if (Onyx.DataObject.IsNullOrEmpty(itemData) || quantity <= 0)
			{
				return null;
			}

			// The quantity is clamped to what the money can pay for: requesting 5 at value 100
			// with 300 money gives 3, takes 300 money and returns a new item stacked to 3.
			if (itemData.IsCurrency)
			{
				// Make sure we can make this exchange
				quantity = OnyxInt.Min(quantity, GameState.PlayerCharacter.Inventory.Money / itemData.Value);

				// The player loses money
				GameState.PlayerCharacter.Inventory.Money -= quantity * itemData.Value;

				// Allocate new currency item (we have too many outstanding copies of currency!)
				Item currency = AllocatedStoredItem(itemData);
				currency.StackSize = quantity;

				return currency;
			}
			else if (itemData.IsOfType(ItemType.ShipSupply))
			{
				// Pull out the supplies
				ShipSupplyItemComponent shipSupply = itemData.GetComponent<ShipSupplyItemComponent>();

				// Make sure we're removing a valid amount
				OnyxInt availableSupply = ShipManager.Instance.GetCurrentSupplyCount(shipSupply.SupplyType);
				// Clamped like currency: with SupplyValue 5 and 40 supply, a request for 10
				// becomes 8 and removes 40 from the ship.
				quantity = Onyx.OnyxInt.Min(quantity, availableSupply / shipSupply.SupplyValue);
				int amountToRemove = quantity * shipSupply.SupplyValue;

				// Remove supplies from the ship's store
				ShipManager.Instance.AdjustSupplyCount(shipSupply.SupplyType, -amountToRemove);

				// Allocate a new supply item
				Item supply = AllocatedStoredItem(itemData);
				supply.StackSize = quantity;

				return supply;
			}

			return base.RemoveItems(itemData, quantity);
		}
	}
}
