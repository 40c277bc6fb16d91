using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game
{
	/// <summary>
	/// Defines a type of Inventory that holds all item types in any order.
	/// </summary>
	[Serializable]
	public class PlayerInventory : Inventory
	{
		new public static readonly Guid TypeID = new Guid("6d359255-7a3e-4a23-b3c1-4d0791de881c");

		public const int SaveVersion = 1;

		#region Persistent Variables

		[NonSerialized]
		private int m_loadVersion = 0;

		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public Onyx.OnyxInt m_money = new Onyx.OnyxInt();
		}

		[HideInInspector]
		private PersistentData m_persistentPlayerInventory = new PersistentData();

		#endregion Persistent Variables

		// This is only used on game first start
		[TooltipAttribute("The amount of money the player will start a new game with.")]
		[SerializeField]
		[FormerlySerializedAs("StartingMoney")]
		private int m_startingMoney = 0;
		/// <summary>
		/// The amount of money in the purse.
		/// </summary>
		private Onyx.OnyxInt m_money
		{
			get { return m_persistentPlayerInventory.m_money; }
			set { m_persistentPlayerInventory.m_money = value; }
		}

		/// <summary>
		/// A separate inventory for extra items that can't fit in the other inventories.
		/// </summary>
		private StashInventory m_stashInventory;

		/// <summary>
		/// A separate inventory for crew that can't fit in the crew inventory/layout.
		/// </summary>
		private ShipCrewInventory m_shipCrewInventory;

		/// <summary>
		/// A separate inventory for ship food that can't fit in the other inventories.
		/// </summary>
		private ShipFoodQueueInventory m_shipFoodInventory;

		/// <summary>
		/// A separate inventory for ship drinks that can't fit in the other inventories.
		/// </summary>
		private ShipDrinkQueueInventory m_shipDrinkInventory;

		/// <summary>
		/// Another inventory that should recieve priority in item recieving.
		/// </summary>
		private Inventory m_prioritizedInventory;

		/// <summary>
		/// Was the item item stashed in the last item collected?
		/// </summary>
		private bool m_Stashed;

		/// <summary>
		/// Used for creating sane save data on first run.
		/// </summary>
		public PlayerInventory() { }

		public override Guid GetTypeID()
		{
			return TypeID;
		}


		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Save callback that the inventory will write to the provided stream. Use BinaryWriter to write data. For bit packing values, contact the programing team.
		/// </summary>
		/// <param name="writer"></param>
		public override void Save(BinaryWriter writer)
		{
			// Write the base inventory version number
			Onyx.PersistentUtils.WriteInt(writer, base.GetSaveVersion());

			// Save inventory common data
			base.Save(writer);

			// Write the Onyx data structure version number
			Onyx.PersistentUtils.WriteInt(writer, m_persistentPlayerInventory.m_money.GetSaveVersion());

			// Call pre save on this persistent member
			m_persistentPlayerInventory.m_money.PreSave();

			// Save the persistent data
			m_persistentPlayerInventory.m_money.Save(writer);
		}

		/// <summary>
		/// Save callback that the inventory will write to the provided StringBuilder to create a json formatted output.
		/// </summary>
		/// <param name="writer"></param>
		public override void SaveJson(StringBuilder writer)
		{
			// Write common data to json file.
			base.SaveJson(writer);

			// Call pre save on this persistent member
			m_persistentPlayerInventory.m_money.PreSave();

			// Save the persistent data
			m_persistentPlayerInventory.m_money.SaveJson(writer);
		}

		/// <summary>
		/// Load callback that the inventory will read from the from the specified stream using the specified version. Use BinaryReader to read data.
		/// </summary>
		/// <param name="reader"></param>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into PlayerInventory.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		// Version 1 of loading
		private void LoadVersion1(BinaryReader reader)
		{
			// Read the base inventory version number
			int payloadSize = Onyx.PersistentUtils.ReadInt(reader);

			// Read inventory common data
			base.Load(reader, payloadSize);

			// Read Onyx data version number
			int onyxDataVersion = Onyx.PersistentUtils.ReadInt(reader);

			// Call Load on Onyx data structure
			m_persistentPlayerInventory.m_money.Load(reader, onyxDataVersion);
		}

		#region Properties

		/// <summary>
		/// Gets/sets the player's money.
		/// </summary>
		public Onyx.OnyxInt Money
		{
			get { return m_money; }

			set
			{
				if (!GameState.IsLoading)
				{
					if (value < m_money)
					{
						UIAudioManager.Instance.Play(GameData.UIAudioEventType.RemoveGold);
					}
					else if (value > m_money)
					{
						UIAudioManager.Instance.Play(GameData.UIAudioEventType.ReceiveGold);
					}
				}
				m_money = value;
			}
		}

		/// <summary>
		/// Gets/sets the player's stash inventory.
		/// </summary>
		public StashInventory StashInventory
		{
			get
			{
				if (m_stashInventory == null)
				{
					m_stashInventory = ResourceManager.GetOrAddComponent<StashInventory>(gameObject);
				}

				return m_stashInventory;
			}
		}

		/// <summary>
		/// Gets/sets the player's crew inventory.
		/// </summary>
		public ShipCrewInventory CrewInventory
		{
			get
			{
				if (m_shipCrewInventory == null)
				{
					m_shipCrewInventory = ResourceManager.GetOrAddComponent<ShipCrewInventory>(gameObject);
				}

				return m_shipCrewInventory;
			}
		}

		/// <summary>
		/// Gets/sets the player's crew food inventory.
		/// </summary>
		public ShipFoodQueueInventory ShipFoodInventory
		{
			get
			{
				if (m_shipFoodInventory == null)
				{
					m_shipFoodInventory = ResourceManager.GetOrAddComponent<ShipFoodQueueInventory>(gameObject);
				}

				return m_shipFoodInventory;
			}
		}

		/// <summary>
		/// Gets/sets the player's crew drink inventory.
		/// </summary>
		public ShipDrinkQueueInventory ShipDrinkInventory
		{
			get
			{
				if (m_shipDrinkInventory == null)
				{
					m_shipDrinkInventory = ResourceManager.GetOrAddComponent<ShipDrinkQueueInventory>(gameObject);
				}

				return m_shipDrinkInventory;
			}
		}

		#endregion Properties

		#region Functions

		/// <summary>
		/// Initializes the player inventory.
		/// </summary>
		protected override void InitializeDefaultValues()
		{
			base.InitializeDefaultValues();

			Money = m_startingMoney;
		}

		/// <summary>
		/// Awake function is called when the script is being loaded.
		/// </summary>
		protected override void OnyxAwake()
		{
			// Remove all upgrades from inventory
			ShipUpgradeInventory upgradeInventory = GetComponent<ShipUpgradeInventory>();
			if (upgradeInventory != null)
			{
				for (int i = upgradeInventory.ItemList.Count - 1; i >= 0; --i)
				{
					AddItem(upgradeInventory.RemoveItem(upgradeInventory.ItemList[i]));
				}

				ResourceManager.DestroyComponent(upgradeInventory);
			}

			base.OnyxAwake();
		}
		
		#region Item Adding Callbacks
		/// <summary>
		/// Add a new item to the inventory, automatically handling the state of the stash.
		/// This function must be used in order to log items collected and open the inventory window!
		/// </summary>
		public Item AddItemsAndLog(GameData.ItemGameData newItem, Onyx.OnyxInt addCount, UnityEngine.GameObject targetInventory = null)
		{
			// if the crafting menu is open, set a flag saying that we will need to refresh its list this frame
			UI.UISingletonHudWindow<UI.UICraftingManager>.Instance.NeedsRecache = true;

			m_Stashed = false;

			// Fill target inventory checks
			m_prioritizedInventory = null;
			if (targetInventory != null)
			{
				m_prioritizedInventory = targetInventory.GetComponent<Inventory>();
				if (m_prioritizedInventory == this)
				{
					m_prioritizedInventory = null;
				}
			}

			// Add item
			var res = AddItems(newItem, addCount);

			//determine how much was taken out by comparing the setting added item count and the res
			Onyx.OnyxInt addedCount = addCount;
			if (res != null)
			{
				addedCount -= res.StackSize;
			}

			// Reset inventory checks
			m_prioritizedInventory = null;

			// Log inventory item add
			Scripts.LogItemGet(newItem, addedCount, m_Stashed);

			return res;
		}

		/// <summary>
		/// Calls the Add Item function but checks if the item has any stack size. This also adds a message to the alert manager
		/// </summary>
		/// <param name="newItem"></param>
		/// <param name="targetInventory"></param>
		public void AddItemAndLog(Item newItem, UnityEngine.GameObject targetInventory)
		{
			// if the crafting menu is open, set a flag saying that we will need to refresh its list this frame
			UI.UISingletonHudWindow<UI.UICraftingManager>.Instance.NeedsRecache = true;

			m_Stashed = false;

			// Fill target inventory checks
			m_prioritizedInventory = null;
			if (targetInventory != null)
			{
				m_prioritizedInventory = targetInventory.GetComponent<Inventory>();
				if (m_prioritizedInventory == this)
				{
					m_prioritizedInventory = null;
				}
			}

			Item toDestroy = AddItem(newItem);

			//determine how much was taken out by comparing starting and ending stacksizes
			Onyx.OnyxInt addedCount = newItem.StackSize;
			if (toDestroy != null)
			{
				addedCount -= toDestroy.StackSize;
			}

			// Reset inventory checks
			m_prioritizedInventory = null;

			// Log alert message
			Scripts.LogItemGet(newItem.ItemData, addedCount, m_Stashed);

			// If the item we sent could not fit in the inventory, it is returned, and needs to be cleaned up
			if (toDestroy != null)
			{
				Debug.LogWarning("Tried to give '" + toDestroy.ToString() + "' to the player but it did not fit.", this);
				toDestroy.Destroy();
				toDestroy = null;
			}
		}
		#endregion

		#region BaseInventory Overrides ===================================================
		/// <summary>
		/// Adds an item to an inventory at a specified slot.  The specified slot will be tried first.
		/// If the item does not completely fit in that slot, it will try to stack onto matching items before looking for an empty slot.
		/// If you want to specify the slot to start with, use forceSlot.  Set forceSlot to -1 to let the inventory pick the first possible slot.
		/// If you don't want any items to stack onto the item being added, use no-stack.
		/// </summary>
		public override Item AddItem(Item newItem, int forceSlot, StackBehavior stackBehavior)
		{
			if (newItem == null)
			{
				return null;
			}

			if (newItem.StackSize <= 0)
			{
				newItem.Destroy();
				return null;
			}

			UI.UISingletonHudWindow<UI.UICraftingManager>.Instance.NeedsRecache = true;
			
			// Store the item in an extra inventory based on item type
			if (newItem.ItemData.IsCurrency || 
				IsRedirectIngredient(newItem.ItemData) ||
				newItem.ItemData.IsOfType(Game.ItemType.QuestMisc) ||
				newItem.ItemData.IsOfType(Game.ItemType.Food) ||
				newItem.ItemData.IsOfType(Game.ItemType.Drink) ||
				newItem.ItemData.IsOfType(Game.ItemType.ShipSupply) ||
				newItem.ItemData.IsOfType(Game.ItemType.ShipUpgrade) ||
				newItem.ItemData.IsOfType(Game.ItemType.Ship))
			{
				return StashInventory.AddItem(newItem, stackBehavior);
			}

			// Some items we pass through to alternative inventories
			if (newItem.ItemData.IsOfType(Game.ItemType.ShipCrew))
			{
				ShipCrewMember crewMember = newItem as ShipCrewMember;
				ShipConfiguration shipData = ShipManager.Instance.GetActivePlayerShip();
				if (crewMember != null && shipData != null && shipData.CrewLayout.TryEquipCrewInEmpty(crewMember))
				{
					// Log achievement data
					if (AchievementTracker.Instance)
					{
						if (shipData.CrewLayout.AreAllCrewSlotsFilled())
						{
							AchievementTracker.Instance.ForceSetTrackedStat(
								GameData.TrackedAchievementStat.AssignedCrewToAllSlotsOfAShip, 1);
						}
					}

					CallObtainedScripts(crewMember);

					return null;
				}
				
				return CrewInventory.AddItem(newItem, stackBehavior);
			}

			// Add the item to the inventories until one cannot hold any more of the item
			m_EnableInventoryVoiceCues = false;
			if (m_prioritizedInventory != null)
			{
				newItem = m_prioritizedInventory.AddItem(newItem, stackBehavior);
			}
			newItem = base.AddItem(newItem, forceSlot, stackBehavior);

			foreach (PartyMember member in Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers())
			{
				if (newItem == null)
				{
					break;
				}

				Inventory memberInventory = member.GetComponent<Inventory>();
				if ((memberInventory is PlayerInventory) == false && 
					memberInventory && memberInventory != m_prioritizedInventory)
				{
					newItem = memberInventory.AddItem(newItem, stackBehavior);
				}
			}

			if (newItem != null)
			{
				if (m_prioritizedInventory != null)
				{
					ChatterManager.Instance.StartSoundSetChatter(
						GameData.ChatterEventType.InventoryFull, m_prioritizedInventory.gameObject, false);
				}
				else
				{
					ChatterManager.Instance.StartSoundSetChatter(
						GameData.ChatterEventType.InventoryFull, gameObject, false);
				}
				
				m_Stashed = true;
				newItem = StashInventory.AddItem(newItem, stackBehavior);
			}

			m_EnableInventoryVoiceCues = true;

			return newItem;
		}

		/// <summary>
		/// Removes a number of units of an ItemType.
		/// </summary>
		public override Item RemoveItems(GameData.ItemGameData itemData, Onyx.OnyxInt quantity)
		{
			// No item data or nothing to remove
			if (itemData == null || quantity <= 0)
			{
				return null;
			}

			UI.UISingletonHudWindow<UI.UICraftingManager>.Instance.NeedsRecache = true;

			// First try to remove items from the inventory
			Item removedItems = base.RemoveItems(itemData, quantity);
			quantity -= removedItems == null ? 0 : removedItems.StackSize;

			// Then remove from the stash
			Item stashedItems = StashInventory.RemoveItems(itemData, quantity);
			quantity -= stashedItems == null ? 0 : stashedItems.StackSize;

			// If both removed items and stashed items exist, merge the stacks.
			if (!Item.MergeStacks(ref removedItems, stashedItems))
			{
				Debug.LogError("RemoveItem: merging stacks failed. Items are being replaced.");

				// Put the items back
				quantity += stashedItems.StackSize;
				StashInventory.AddItem(stashedItems);
			}
			
			return removedItems;
		}

		/// <summary>
		/// Remove an item and return it to the user.
		/// </summary>
		public override Item RemoveItem(Item item, Onyx.OnyxInt quantity)
		{
			if (item == null)
			{
				return null;
			}

			if (item.StackSize <= 0)
			{
				item.Destroy();
				return null;
			}

			UI.UISingletonHudWindow<UI.UICraftingManager>.Instance.NeedsRecache = true;

			// First try to remove items from the inventory
			Item removedItems = base.RemoveItem(item, quantity);
			quantity -= removedItems == null ? 0 : removedItems.StackSize;

			// Then remove from the stash
			Item stashedItems = StashInventory.RemoveItem(item, quantity);
			quantity -= stashedItems == null ? 0 : stashedItems.StackSize;

			// If both removed items and stashed items exist, merge the stacks.
			if (!Item.MergeStacks(ref removedItems, stashedItems))
			{
				Debug.LogError("RemoveItem: merging stacks failed. Items are being replaced.");

				// Put the items back
				quantity += stashedItems.StackSize;
				StashInventory.AddItem(stashedItems);
			}
			
			return removedItems;
		}

		/// <summary>
		/// Checks if an item can be added, by checking the stash and the normal inventory and returning the sum.
		/// </summary>
		public override Onyx.OnyxInt CanAddItem(Item item, bool isSwap = false)
		{
			if (item == null)
			{
				return Onyx.OnyxInt.PositiveInfinity;
			}

			// Store the item in an extra inventory based on item type
			if (item.ItemData.IsCurrency || 
				IsRedirectIngredient(item.ItemData) ||
				item.ItemData.IsOfType(Game.ItemType.QuestMisc) ||
				item.ItemData.IsOfType(Game.ItemType.Food) ||
				item.ItemData.IsOfType(Game.ItemType.Drink) ||
				item.ItemData.IsOfType(Game.ItemType.ShipSupply) ||
				item.ItemData.IsOfType(Game.ItemType.ShipUpgrade) ||
				item.ItemData.IsOfType(Game.ItemType.Ship))
			{
				return StashInventory.CanAddItem(item);
			}

			// Some items we pass through to alternative inventories
			if (item.ItemData.IsOfType(Game.ItemType.ShipCrew))
			{
				return CrewInventory.CanAddItem(item);
			}

			// Break down by inventory
			Onyx.OnyxInt countCanFit = base.CanAddItem(item, isSwap);

			// Add sum of all members
			foreach (PartyMember member in Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers())
			{
				if (member != null)
				{
					Inventory memberInventory =	member.GetComponent<Inventory>();
					if ((memberInventory is PlayerInventory) == false && memberInventory)
					{
						countCanFit += memberInventory.CanAddItem(item);
					}
				}
			}

			countCanFit += StashInventory.CanAddItem(item);

			return countCanFit;
		}

		/// <summary>
		/// Get total count of all item types in this inventory, including the stash.
		/// </summary>
		/// <param name="itemType">The item data object to look for in this container.</param>
		/// <returns>The total number of this item that exist in this container</returns>
		public override Onyx.OnyxInt GetItemCount(GameData.ItemGameData itemType)
		{
			if (itemType == null)
			{
				return 0;
			}

			// Count normal inventory
			Onyx.OnyxInt count = base.GetItemCount(itemType);

			// Add root inventory
			if (StashInventory)
			{
				count += StashInventory.GetItemCount(itemType);
			}

			return count;
		}
		#endregion
		#endregion Functions
	}
}
