/*
 * Represents one live, possibly stacked, instance of an inventory item: a game-data reference plus
 * per-instance state such as stack count, UI slot, ownership flags and display overrides. All that
 * state lives in one private PersistentData holder, which the binary Save writes field by field
 * and Load reads back through one reader per historical save layout. Changing StackSize notifies
 * the containing BaseInventory, so splitting, merging, unstacking and partial destruction all
 * report counts through that one setter. The rest derives prices, pickpocket rules, icons, names
 * and tooltip text from the game data, the container and the NPC that owns the container.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Game.UI;

namespace Game
{
	/// <summary>
	/// Item is the LIVE INSTANCE of an Inventory Object
	/// It can exist in Item Lists
	/// </summary>
	[Serializable]
	public class Item : OnyxObject, IGameDataInstance, IAbilityTooltipContent, IInspectable, IStatusEffectOrigin, IDisplayName, IIcon, IKeywordSource, IUniqueID, IStatusEffectOriginLite
	{
		/// <summary>
		/// Choices for whether an operation leaves a stack together or breaks it into separate
		/// items; nothing in this class reads it.
		/// </summary>
		public enum UnstackBehavior
		{
			DoNotUnstack,	// DO NOT UNSTACK
			Unstack			// All items get unstacked
		}

		/// <summary>
		/// Where the instance currently is; Destroy() sets Destroyed, and the other values are
		/// assigned by outside code.
		/// </summary>
		public enum ItemLocation
		{
			None,
			Stored,
			Equipped,
			Dragged,
			Destroyed
		}

		// locations
		public virtual Item.ItemLocation Location { get; set; }
		/// <summary>
		/// The container holding this item, or null when it is held by none; the stack
		/// notifications, Reallocate, Destroy(quantity) and every pickpocket and store check go
		/// through it.
		/// </summary>
		public IItemContainer StoredInventory { get; set;  }

		/// <summary>
		/// Fixed identifier that GetTypeID reports for this type of persisted object.
		/// </summary>
		public static readonly Guid TypeID = new Guid( "8bc1c2b4-e210-4cd1-a726-69f33dac40b3" );

		/// <summary>
		/// Newest binary layout that Save writes; raising it needs a matching case in Load and a
		/// LoadVersionN reader with the same field order as Save.
		/// </summary>
		public const int SaveVersion = 7;

		/// <summary>
		/// Version passed to the last Load call; it is not persisted itself.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;

		/// <summary>
		/// One builder shared by all instances and used by UIEquippedItem, which clears it at the
		/// start of every tooltip it builds.
		/// </summary>
		private static StringBuilder s_stringBuilder = new StringBuilder();

		/// <summary>
		/// Holds all per-instance state in one place, so Clear() can reset everything before a load
		/// reads fields into it.
		/// </summary>
		[HideInInspector]
		private PersistentData m_persistentItem = new PersistentData();

		/// <summary>
		/// Every field is marked NonSerialized because persistence goes through Item.Save and Load,
		/// not through the serializer.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public OnyxInt m_stackSize = new OnyxInt();
			[NonSerialized]
			public int UiSlot = -1;
			[NonSerialized]
			public bool Original = false;
			[NonSerialized]
			public ItemGameData ItemData = ItemGameData.Empty;
			[NonSerialized]
			public bool GeneratedItem = false;
			[NonSerialized]
			public bool LootedPreviously = false;
			[NonSerialized]
			public bool LockedVisible = false;
			[NonSerialized]
			public int ChronologicalIndex = 0;
			[NonSerialized]
			public bool HasSeen = false;
			[NonSerialized]
			public string OverrideDisplayName = string.Empty;
			[NonSerialized]
			public ItemGameData OverrideIconsItem = ItemGameData.Empty;
			[NonSerialized]
			public bool Created = false;



			/// <summary>
			/// Called at the start of each LoadVersionN, so any field absent from an older layout
			/// keeps these defaults; m_stackSize is replaced directly, which bypasses the StackSize
			/// setter and its inventory notifications.
			/// </summary>
			public void Clear()
			{
				m_stackSize = new OnyxInt();
				UiSlot = -1;
				Original = false;
				ItemData = ItemGameData.Empty;
				GeneratedItem = false;
				LootedPreviously = false;
				LockedVisible = false;
				ChronologicalIndex = 0;
				HasSeen = false;
				OverrideDisplayName = string.Empty;
				OverrideIconsItem = ItemGameData.Empty;
				Created = false;
			}
		}

		public int UiSlot
		{
			get => m_persistentItem.UiSlot;
			set => m_persistentItem.UiSlot = value;
		}

		public bool Original
		{
			get => m_persistentItem.Original;
			set => m_persistentItem.Original = value;
		}

		public ItemGameData ItemData
		{
			get => m_persistentItem.ItemData;
			set => m_persistentItem.ItemData = value;
		}

		public bool GeneratedItem
		{
			get => m_persistentItem.GeneratedItem;
			set => m_persistentItem.GeneratedItem = value;
		}

		public bool LootedPreviously
		{
			get => m_persistentItem.LootedPreviously;
			set => m_persistentItem.LootedPreviously = value;
		}

		public bool LockedVisible
		{
			get => m_persistentItem.LockedVisible;
			set => m_persistentItem.LockedVisible = value;
		}

		public int ChronologicalIndex { get => m_persistentItem.ChronologicalIndex; set => m_persistentItem.ChronologicalIndex = value; }

		public bool HasSeen { get => m_persistentItem.HasSeen; set => m_persistentItem.HasSeen = value; }

		public string OverrideDisplayName { get => m_persistentItem.OverrideDisplayName; set => m_persistentItem.OverrideDisplayName = value; }

		public ItemGameData OverrideIconsItem { get => m_persistentItem.OverrideIconsItem; set => m_persistentItem.OverrideIconsItem = value; }

		public bool Created { get => m_persistentItem.Created; set => m_persistentItem.Created = value; }

		/// <summary>
		/// StoredInventory is still null here, so setting the count raises no inventory
		/// notification.
		/// </summary>
		public Item()
		{
			StackSize = 1;
		}

		/// <summary>
		/// Takes the count as given; nothing checks it against MaxStackSize.
		/// </summary>
		public Item( ItemGameData data, int quantity )
		{
			ItemData = data;
			StackSize = quantity;
		}

		public override Guid GetTypeID()
		{
			return TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Field order here defines version 7 and must stay in step with LoadVersion7; reordering
		/// or inserting a write shifts every later read.
		/// </summary>
		public override void Save(BinaryWriter writer)
		{
			// The base class's own version is written first, because each load reader reads it
			// back and passes it to base.Load before reading base data.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());

			// do not remove this.
			base.Save(writer);

			// The stack count carries its own version ahead of its data, so OnyxInt can change
			// format separately from Item.
			PersistentUtils.WriteInt(writer, m_persistentItem.m_stackSize.GetSaveVersion());
			m_persistentItem.m_stackSize.PreSave();
			m_persistentItem.m_stackSize.Save(writer);

			PersistentUtils.WriteInt(writer, m_persistentItem.UiSlot);
			PersistentUtils.WriteBool(writer, m_persistentItem.Original);
			// A missing game-data reference is stored as an empty Guid; on load, an unresolved
			// Guid turns back into ItemGameData.Empty.
			if (m_persistentItem.ItemData != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentItem.ItemData.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, Guid.Empty);
			}

			PersistentUtils.WriteBool(writer, m_persistentItem.GeneratedItem);
			PersistentUtils.WriteBool(writer, m_persistentItem.LootedPreviously);
			PersistentUtils.WriteBool(writer, m_persistentItem.LockedVisible);
			PersistentUtils.WriteInt(writer, m_persistentItem.ChronologicalIndex);
			PersistentUtils.WriteBool(writer, m_persistentItem.HasSeen);
			PersistentUtils.WriteString(writer, m_persistentItem.OverrideDisplayName);
			if(m_persistentItem.OverrideIconsItem != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentItem.OverrideIconsItem.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, Guid.Empty);
			}
			PersistentUtils.WriteBool(writer, m_persistentItem.Created);
		}

		/// <summary>
		/// Writes the same fields as Save, as named JSON properties, without any version numbers;
		/// each field after the base data is preceded by a comma.
		/// </summary>
		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);

			m_persistentItem.m_stackSize.PreSave();
			m_persistentItem.m_stackSize.SaveJson(writer);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "UiSlot", m_persistentItem.UiSlot);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "Original", m_persistentItem.Original);

			PersistentUtils.WriteJsonComma(writer);
			if (m_persistentItem.ItemData != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "ItemData", m_persistentItem.ItemData.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "ItemData", Guid.Empty);
			}

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "GeneratedItem", m_persistentItem.GeneratedItem);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "LootedPreviously", m_persistentItem.LootedPreviously);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "LockedVisible", m_persistentItem.LockedVisible);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "ChronologicalIndex", m_persistentItem.ChronologicalIndex);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "HasSeen", m_persistentItem.HasSeen);

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonString(writer, "OverrideDisplayName", m_persistentItem.OverrideDisplayName);

			PersistentUtils.WriteJsonComma(writer);
			if (m_persistentItem.OverrideIconsItem != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "OverrideIconsItem", m_persistentItem.OverrideIconsItem.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "OverrideIconsItem", Guid.Empty);
			}

			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "Created", m_persistentItem.Created);
		}

		/// <summary>
		/// Dispatches on the layout version the caller passes in; each reader consumes exactly its
		/// layout's fields, and an unknown version throws rather than misreading the stream.
		/// </summary>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 7:
					LoadVersion7(reader);
					break;
				case 6:
					LoadVersion6(reader);
					break;
				case 5:
					LoadVersion5( reader );
					break;
				case 4:
					LoadVersion4( reader );
					break;
				case 3:
					LoadVersion3( reader );
					break;
				case 2:
					LoadVersion2( reader );
					break;
				case 1:
					LoadVersion1( reader );
					break;
				default:
					throw new Exception( "Invalid version number " + version + " passed into Item." );
			}
		}

		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Reads the full current layout in the same order Save writes it.
		/// </summary>
		private void LoadVersion7(BinaryReader reader)
		{
			int saveVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, saveVersion);

			// Resets all fields first, so nothing from earlier state survives this load.
			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt(reader);
			m_persistentItem.m_stackSize.Load(reader, stackSaveVersion);


			m_persistentItem.UiSlot = PersistentUtils.ReadInt(reader);
			m_persistentItem.Original = PersistentUtils.ReadBool(reader);
			// Looks the Guid up in the resource manager; a missing or non-item object becomes
			// ItemGameData.Empty, so ItemData is not left null after a load.
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool(reader);
			m_persistentItem.LootedPreviously = PersistentUtils.ReadBool(reader);
			m_persistentItem.LockedVisible = PersistentUtils.ReadBool(reader);
			m_persistentItem.ChronologicalIndex = PersistentUtils.ReadInt(reader);
			m_persistentItem.HasSeen = PersistentUtils.ReadBool(reader);
			m_persistentItem.OverrideDisplayName = PersistentUtils.ReadString(reader);
			// Same fallback as ItemData, so the icon getters never see a null override after
			// loading.
			m_persistentItem.OverrideIconsItem = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ItemGameData;
			if (m_persistentItem.OverrideIconsItem == null)
			{
				m_persistentItem.OverrideIconsItem = ItemGameData.Empty;
			}
			m_persistentItem.Created = PersistentUtils.ReadBool(reader);
		}

		/// <summary>
		/// Layout 6 stops after HasSeen; OverrideDisplayName, OverrideIconsItem and Created keep
		/// their Clear() defaults of empty, Empty and false.
		/// </summary>
		private void LoadVersion6(BinaryReader reader)
		{
			int saveVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, saveVersion);

			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt(reader);
			m_persistentItem.m_stackSize.Load(reader, stackSaveVersion);


			m_persistentItem.UiSlot = PersistentUtils.ReadInt(reader);
			m_persistentItem.Original = PersistentUtils.ReadBool(reader);
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool(reader);
			m_persistentItem.LootedPreviously = PersistentUtils.ReadBool(reader);
			m_persistentItem.LockedVisible = PersistentUtils.ReadBool(reader);
			m_persistentItem.ChronologicalIndex = PersistentUtils.ReadInt(reader);
			m_persistentItem.HasSeen = PersistentUtils.ReadBool(reader);
		}

		/// <summary>
		/// Each older reader drops one more trailing field: 5 has no HasSeen, 4 no
		/// ChronologicalIndex, 3 no LockedVisible and 2 no LootedPreviously; those stay at their
		/// Clear() defaults.
		/// </summary>
		private void LoadVersion5( BinaryReader reader )
		{
			int saveVersion = PersistentUtils.ReadInt( reader );
			base.Load( reader, saveVersion );

			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt( reader );
			m_persistentItem.m_stackSize.Load( reader, stackSaveVersion );


			m_persistentItem.UiSlot = PersistentUtils.ReadInt( reader );
			m_persistentItem.Original = PersistentUtils.ReadBool( reader );
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool( reader );
			m_persistentItem.LootedPreviously = PersistentUtils.ReadBool( reader );
			m_persistentItem.LockedVisible = PersistentUtils.ReadBool( reader );
			m_persistentItem.ChronologicalIndex = PersistentUtils.ReadInt( reader );
		}

		private void LoadVersion4( BinaryReader reader )
		{
			int saveVersion = PersistentUtils.ReadInt( reader );
			base.Load( reader, saveVersion );

			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt( reader );
			m_persistentItem.m_stackSize.Load( reader, stackSaveVersion );


			m_persistentItem.UiSlot = PersistentUtils.ReadInt( reader );
			m_persistentItem.Original = PersistentUtils.ReadBool( reader );
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool( reader );
			m_persistentItem.LootedPreviously = PersistentUtils.ReadBool( reader );
			m_persistentItem.LockedVisible = PersistentUtils.ReadBool( reader );
		}

		private void LoadVersion3( BinaryReader reader )
		{
			int saveVersion = PersistentUtils.ReadInt( reader );
			base.Load( reader, saveVersion );

			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt( reader );
			m_persistentItem.m_stackSize.Load( reader, stackSaveVersion );


			m_persistentItem.UiSlot = PersistentUtils.ReadInt( reader );
			m_persistentItem.Original = PersistentUtils.ReadBool( reader );
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool( reader );
			m_persistentItem.LootedPreviously = PersistentUtils.ReadBool( reader );
		}

		private void LoadVersion2( BinaryReader reader )
		{
			int saveVersion = PersistentUtils.ReadInt( reader );
			base.Load( reader, saveVersion );

			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt( reader );
			m_persistentItem.m_stackSize.Load( reader, stackSaveVersion );

			m_persistentItem.UiSlot = PersistentUtils.ReadInt( reader );
			m_persistentItem.Original = PersistentUtils.ReadBool( reader );
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool( reader );
		}

		/// <summary>
		/// Layout 1 matches layout 2 except for one extra Guid after GeneratedItem.
		/// </summary>
		private void LoadVersion1( BinaryReader reader )
		{
			int saveVersion = PersistentUtils.ReadInt( reader );
			base.Load( reader, saveVersion );

			m_persistentItem.Clear();

			int stackSaveVersion = PersistentUtils.ReadInt( reader );
			m_persistentItem.m_stackSize.Load( reader, stackSaveVersion );

			m_persistentItem.UiSlot = PersistentUtils.ReadInt( reader );
			m_persistentItem.Original = PersistentUtils.ReadBool( reader );
			m_persistentItem.ItemData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ItemGameData;
			if (m_persistentItem.ItemData == null)
			{
				m_persistentItem.ItemData = ItemGameData.Empty;
			}
			m_persistentItem.GeneratedItem = PersistentUtils.ReadBool( reader );

			// The extra Guid is read and thrown away so the reader ends past this item's data.
			PersistentUtils.ReadGuid( reader );
		}


		/// <summary>
		/// Private alias for the stored count; assigning it skips the notifications that the public
		/// StackSize setter sends.
		/// </summary>
		private OnyxInt m_stackSize
		{
			get => m_persistentItem.m_stackSize;
			set => m_persistentItem.m_stackSize = value;
		}

		/// <summary>
		/// The single point where a count change is reported to the container; constructors,
		/// merging, splitting and Destroy(quantity) all assign through it.
		/// </summary>
		public OnyxInt StackSize
		{
			get
			{
				return m_stackSize;
			}

			set
			{
				// The sign of the change selects the notification, e.g. 5 to 3 gives a delta of -2
				// and a removal notice, 3 to 5 gives an add notice, and an unchanged value sends
				// nothing.
				var delta = value - m_stackSize;
				m_stackSize = value;

				// Notify the inventory of the size/count change to this item instance.
				var inventory = StoredInventory as BaseInventory;
				if (inventory != null)
				{
					// Only containers that are BaseInventory instances are notified; with any
					// other IItemContainer the count changes silently.
					if (delta < 0)
					{
						inventory.NotifyItemRemoved(this, Original);
					}
					else if (delta > 0)
					{
						inventory.NotifyItemAdded(this);
					}
				}
			}
		}

		/// <summary>
		/// Uses the override item's icon whenever one is set, otherwise the item's own data; the
		/// result is an atlas key name, not a texture.
		/// </summary>
		protected virtual string IconSmallTexture
		{
			get
			{
				if (!OverrideIconsItem.IsNullOrEmpty())
				{
					return Item.GetSmallIcon( OverrideIconsItem );
				}
				return Item.GetSmallIcon( ItemData );
			}
		}

		public virtual Texture IconLargeTexture
		{
			get
			{
				if (!OverrideIconsItem.IsNullOrEmpty())
				{
					return Item.GetLargeIcon( OverrideIconsItem );
				}
				return Item.GetLargeIcon( ItemData );
			}
		}

		public int MaxStackSize
		{
			get { return ItemData.MaxStackSize; }
		}

		public bool IsPlaceholder
		{
			get { return ItemData.IsPlaceholder; }
		}

		/// <summary>
		/// Strips folder and extension, e.g. a path ending in "Sword_small.png" gives
		/// "Sword_small"; with null data a fixed fallback icon name is returned.
		/// </summary>
		public static string GetSmallIcon( ItemGameData itemData )
		{
			if (itemData != null)
			{
				return Path.GetFileNameWithoutExtension( itemData.IconTextureSmall );
			}
			else
			{
				return "MissingInventoryIcon_42px";
			}
		}

		/// <summary>
		/// Returns null when given null data, so callers must handle a missing texture.
		/// </summary>
		public static Texture GetLargeIcon( ItemGameData itemData )
		{
			if (itemData != null)
			{
				return itemData.GetLargeIcon();
			}
			else
			{
				return null;
			}
		}

		public GameDataObject GetGameData()
		{
			return ItemData;
		}

		/// <summary>
		/// Returns true when the source has been fully absorbed or there is nothing to merge: a
		/// null destination just takes the source by reference, and a null source changes nothing.
		/// </summary>
		public static bool MergeStacks( ref Item destination, Item source )
		{
			if (destination == null)
			{
				destination = source;
				return true;
			}
			else if (source == null)
			{
				return true;
			}
			else
			{
				if (ItemsCanStack( destination, source ))
				{
					// Adds the whole source count through the setter, so the destination's
					// container gets an add notice; MaxStackSize is not consulted here.
					destination.StackSize += source.StackSize;
					// For two consumables, their spoil timers are combined as well, so the merged
					// stack keeps the spoil timing of both stacks.
					Consumable destConsumable = destination as Consumable;
					Consumable srcConsumable = source as Consumable;
					if (destConsumable != null && srcConsumable != null)
					{
						List<SpoilTimer> list = destConsumable.SpoilTimes;
						SpoilTimer.MergeLists( ref list, srcConsumable.SpoilTimes );
						destConsumable.SpoilTimes = list;
					}
					// The source is only flagged destroyed and has its audio unloaded; removing it
					// from its own container is left to the caller.
					source.Destroy();
					return true;
				}
			}
			// Reached only when both items exist but cannot stack; both stay unchanged.
			return false;
		}

		public static int CompareUiSlot( Item x, Item y )
		{
			return x.UiSlot.CompareTo( y.UiSlot );
		}

		/// <summary>
		/// Both checks must pass: same data ID, and HasSameUniqueData, which subclasses may
		/// override to compare more state.
		/// </summary>
		public static bool ItemsCanStack( Item a, Item b )
		{
			return a.IsSameItem( b ) && a.HasSameUniqueData( b );
		}

		public static bool IsOriginal( Item item )
		{
			return item.Original;
		}

		public static bool IsCurrency( Item item )
		{
			return item.ItemData.IsCurrency;
		}

		public static bool IsUnique( Item item )
		{
			return item.ItemData.IsUnique;
		}

		/// <summary>
		/// True only for a consumable of a food type whose rest type is not Unusable; a null or
		/// non-consumable item gives false.
		/// </summary>
		public static bool IsRestableFood( Item item )
		{
			Consumable consumable = item as Consumable;
			return consumable != null && Consumable.IsFoodType( consumable.ConsumableType ) && consumable.ConsumableGameData.RestType != FoodRestType.Unusable;
		}

		/// <summary>
		/// Swaps this instance in its container for a fresh clone with the same count, or for
		/// nothing when the game data is missing; whichever item ReplaceItem returns is destroyed
		/// afterwards.
		/// </summary>
		public void Reallocate()
		{
			if (StoredInventory == null)
			{
				Debug.LogError( "Failed to reallocate item '" + GameDataUtility.GetDebugName( this ) + "': not in an IItemContainer." );
				return;
			}

			Item newItem = null; // invalid item

			object owner = StoredInventory; // for debugging
			if(StoredInventory is EquipmentSet)
			{
				owner = ((EquipmentSet)StoredInventory).Owner; // for debugging
			}

			// An item with no game data is not cloned, so newItem stays null and the container is
			// asked to replace the item with nothing.
			if (ItemData.IsNullOrEmpty())
			{
				// Don't clone NULL instances.
				Debug.LogError( "An item was missing its game data after load. It will be destroyed. Owner: " + GameUtilities.GetDebugName(owner) + "' (" + StoredInventory.GetType().Name + ")." );
			}
			else
			{
				// Clone returns a single item, so the full count is copied onto it afterwards.
				newItem = Clone();
				if (newItem == null)
				{
					Debug.LogError( "Failed to reallocate item '" + GameDataUtility.GetDebugName( this ) + "': Clone failed." );
				}
				else
				{
					newItem.StackSize = StackSize; // copy the stack size.
				}
			}

			// A returned item equal to newItem means the swap did not happen; it is logged as a
			// failure, and the clone is then destroyed by the cleanup below.
			var result = StoredInventory.ReplaceItem( this, newItem );

			// If it failed, try destroying the item instead. It should never happen (maybe for empty items).
			if (newItem != null && result == newItem)
			{
				Debug.LogError( "Failed to replace reallocated item '" + GameDataUtility.GetDebugName( newItem ) + "'." );
			}

			// Cleanup the allocation.
			if (result != null)
			{
				result.Destroy();
			}
		}

		public override string ToString()
		{
			return '{' + StackSize.ToString() + "x " + GameUtilities.GetDebugName(ItemData) + '}';
		}

		/// <summary>
		/// Copies only Original, GeneratedItem and HasSeen onto a newly allocated item; UiSlot,
		/// LootedPreviously, LockedVisible, ChronologicalIndex, the display and icon overrides and
		/// Created are not carried over.
		/// </summary>
		public virtual Item Clone()
		{
			var clone = ItemManager.Allocate(ItemData);
			clone.StackSize = 1; // always create new items as singles
			clone.Original = Original; // always keep the same state of "Original" from when the item was created. store items are non-original and can be purchased and sold, for example.
			clone.GeneratedItem = GeneratedItem; // In my mind, I don't thinks it makes sense to have a newly created item be a generated item if it was a non-generated item previously 
			clone.HasSeen = HasSeen;
			return clone;
		}

		/// <summary>
		/// Splitting at or above the current count hands back this same instance rather than a
		/// copy, so callers must not assume a new object.
		/// </summary>
		public virtual Item SplitStack( OnyxInt quantity )
		{
			if (quantity >= StackSize)
			{
				return this;
			}
			else
			{
				// E.g. a stack of 10 split by 3 leaves this at 7, which sends a removal notice,
				// and returns a new item of 3 that is not placed in any container here.
				StackSize -= quantity;
				Item newItem = Clone();
				newItem.StackSize = quantity;
				return newItem;
			}
		}

		/// <summary>
		/// Original is part of the stacking identity, so store stock, which is non-original, never
		/// merges with an otherwise identical original item.
		/// </summary>
		public virtual bool HasSameUniqueData( Item other )
		{
			return ItemData.Equals( other.ItemData ) && Original == other.Original;
		}

		/// <summary>
		/// Returns an instance with a count of one: this item when already single, otherwise a
		/// split-off copy; it returns null when the count is zero or when a larger stack is in no
		/// container.
		/// </summary>
		public Item UnstackInstance()
		{
			if (StackSize == 1)
			{
				return this;
			}
			else
			{
				if (StoredInventory == null)
				{
					UIDebug.LogOnScreenWarning( "Failed to unstack an item instance because the item wasn't in an inventory.", UIDebug.Department.Programming );
					return null;
				}
				else
				{
					// Checked only after the container test, so a stack of zero with no container
					// logs the warning before returning null.
					if (StackSize == 0)
					{
						return null;
					}
					else
					{
						Item instance = SplitStack( 1 );
						return instance;
					}
				}
			}
		}

		/// <summary>
		/// Puts an unstacked instance back through the container's AddItem; it does nothing when
		/// the container is not a BaseInventory.
		/// </summary>
		public void RestackInstance( Item instance )
		{
			BaseInventory inventory = StoredInventory as BaseInventory;
			if (inventory != null)
			{
				inventory.AddItem( instance );
			}
		}



		public void DestroyOne()
		{
			Destroy( 1 );
		}

		/// <summary>
		/// Destroys the current item instance.
		/// It can destroy a quantity of the current
		/// item if it's stackable 
		/// - OR - 
		/// 
		/// call StoredInventory.DestroyItem(this) when the whole stack is destroyed.
		/// </summary>
		/// <param name="quantity"></param>
		public virtual void Destroy( OnyxInt quantity )
		{
			// remove one copy or stack of this item
			if (StackSize > quantity)
			{
				// E.g. a stack of 5 losing 2 keeps 3 and its container gets a removal notice; a
				// quantity equal to or above the count falls through to whole-stack destruction.
				StackSize -= quantity;
			}
			else
			{
				// The whole stack is removed by the container, so without one it is only logged
				// and the item stays as it is.
				if (StoredInventory == null)
				{
					Debug.LogError( "Could not destroy '" + ItemData.DebugName + "' out of a null or destroyed StoredInventory." );
				}
				else
				{
					StoredInventory.DestroyItem( this );
				}
			}
		}

		/// <summary>
		/// The mirrored flag is ignored at this level; subclasses may use it.
		/// </summary>
		public virtual void FirstTimeInitialize( bool mirrored )
		{
			Initialize();
		}

		/// <summary>
		/// Initialize this item after it was created.
		/// </summary>
		public virtual void Initialize()
		{
			// The audio manager may not exist yet, in which case no audio data is loaded for the
			// item.
			if (ItemAudioManager.Instance != null)
			{
				ItemAudioManager.Instance.LoadData( this );
			}
		}

		/// <summary>
		/// Destroys the current item instance.
		/// Unloads its audio data and flags it as destroyed.
		/// </summary>
		public virtual void Destroy()
		{
			// Only unloads audio and marks Location; this does not take the item out of its
			// container.
			if (ItemAudioManager.Instance != null)
			{
				ItemAudioManager.Instance.UnloadData( this );
			}

			// Flag the item as being destroyed
			Location = ItemLocation.Destroyed;
		}

		/// <summary>
		/// Per-frame and low-frequency hooks with empty bodies here, for subclasses to override.
		/// </summary>
		public virtual void Update()
		{

		}

		public virtual void UpdateLowFrequency()
		{

		}

		/// <summary>
		/// Compares data IDs only; two different instances of the same data match even when their
		/// other state differs.
		/// </summary>
		public bool IsSameItem( Item other )
		{
			return ItemData.ID == other.ItemData.ID;
		}

		/// <summary>Whether this item is an instance of the given item data.</summary>
		public bool InstanceOf( ItemGameData data )
		{
			// Unlike IsSameItem, this one handles a null argument and returns false.
			return data != null && ItemData.ID == data.ID;
		}

		public virtual bool IsPlayerEnchantableItem()
		{
			return false;
		}

		public virtual bool CanEnchantItem()
		{
			return IsPlayerEnchantableItem();
		}

		public bool HasEnchantAvailable()
		{
			return HasEnchantAvailable( GameData.EnchantCategory.None );
		}

		public virtual bool HasEnchantAvailable( GameData.EnchantCategory category )
		{
			return false;
		}

		/// <summary>
		/// Enchantment defaults describe an item that can't be enchanted: not enchantable, no
		/// enchant available in any category, and counted as fully enchanted.
		/// </summary>
		public virtual bool IsFullyEnchanted()
		{
			// This is true for most items because most items can't be enchanted.

			return true;
		}

		/// <summary>
		/// Base difficulty comes from the item's filter type, plus the owning NPC's own difficulty
		/// when the container belongs to an NPC.
		/// </summary>
		public int GetPickpocketDifficulty()
		{
			int value = SkillManager.GetSleightOfHandItemModifier( ItemData.FilterType );

			if (StoredInventory != null)
			{
				NPCInteraction npc = ComponentUtils.GetComponent<NPCInteraction>( StoredInventory.GetGameObject() );
				if (npc != null)
				{
					value += npc.PickpocketDifficulty;
				}
			}

			return value;
		}

		/// <summary>
		/// Taking is pickpocketing only when the container sits on an NPC that is not an active
		/// party member; loose containers and party inventories give false.
		/// </summary>
		public bool IsPickpocket()
		{
			if (StoredInventory != null)
			{
				NPCInteraction npc = ComponentUtils.GetComponent<NPCInteraction>( StoredInventory.GetGameObject() );
				if (npc != null)
				{
					return !PartyManager.Instance.IsActivePartyMember( npc.gameObject );
				}
			}
			return false;
		}

		/// <summary>
		/// Only original items on an NPC can be detected; non-original items and items outside an
		/// NPC container never are.
		/// </summary>
		public bool IsPickpocketDetected()
		{
			if (StoredInventory != null)
			{
				if (!Original)
				{
					// Item it's not original on this NPC, is always allowed
					return false;
				}

				// The NPC decides detection for this item; with no NPC on the container, detection
				// is false.
				NPCInteraction npc = ComponentUtils.GetComponent<NPCInteraction>( StoredInventory.GetGameObject() );
				if (npc != null)
				{
					return npc.IsPickpocketDetected( this );
				}
			}
			return false;
		}

		public int GetPickpocketDetectedValue()
		{
			if (StoredInventory != null)
			{
				NPCInteraction npc = ComponentUtils.GetComponent<NPCInteraction>( StoredInventory.GetGameObject() );
				if (npc != null)
				{
					return npc.GetPickpocketDetectedRequirement( this );
				}
			}
			// Fallback requirement from the filter type when there is no NPC to ask.
			return SkillManager.GetSleightOfHandDetectionModifier( ItemData.FilterType );
		}

		/// <summary>
		/// Order matters: the game-data flag is checked first and blocks everything, then
		/// non-original items are allowed, then the owning NPC decides.
		/// </summary>
		public bool IsPickpocketAllowed()
		{
			// Checks if this item should be hidden to item stealing
			if (!ItemData.CanBePickpocketed)
			{
				return false;
			}

			if (StoredInventory != null)
			{
				// Check if the item is from a store (npc inventories can be modified to false)
				if (!Original)
				{
					// Item it's not original on this NPC, is always allowed
					return true;
				}

				NPCInteraction npc = ComponentUtils.GetComponent<NPCInteraction>( StoredInventory.GetGameObject() );
				if (npc != null)
				{
					return npc.IsPickpocketAllowed( this );
				}
			}
			// No container, or a container with no NPC, means the item is not offered for
			// pickpocketing.
			return false;
		}

		public int GetPickpocketAllowedValue()
		{
			if (StoredInventory != null)
			{
				NPCInteraction npc = ComponentUtils.GetComponent<NPCInteraction>( StoredInventory.GetGameObject() );
				if (npc != null)
				{
					return npc.GetPickpocketAllowedRequirement( this );
				}
			}
			return SkillManager.GetSleightOfHandItemModifier( ItemData.FilterType );
		}

		/// <summary>
		/// The Unity object test also treats a destroyed Inventory component as absent.
		/// </summary>
		public bool IsStoreItem()
		{
			if (StoredInventory != null)
			{
				Inventory inventory = ComponentUtils.GetComponent<Inventory>( StoredInventory.GetGameObject() );
				if (inventory && inventory.IsStore)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsReversePickpocketAllowed()
		{
			// This is true because all NPC's are always allowed to have items taken out of their inventory,
			// as long as they don't detect the player.
			return true;
		}


		/// <summary>
		/// Total worth of the stack, e.g. a single value of 10 with a stack of 3 gives 30.
		/// </summary>
		public OnyxInt GetValue()
		{
			return GetSingleItemValue() * StackSize;
		}

		public virtual OnyxInt GetSingleItemValue()
		{
			return ItemData.GetValue();
		}

		/// <summary>
		/// Fraction of the value paid for the item when it is sold to a merchant: full value for
		/// items flagged so, otherwise one fifth.
		/// </summary>
		public float GetDefaultBuyMultiplier()
		{
			if (ItemData.CanSellForFullValue)
			{
				return 1.0f;
			}
			return 0.2f;
		}

		public float GetBuyMultiplier( Store store )
		{
			if(ItemData.CanSellForFullValue)
			{
				return 1.0f;
			}
			return store.GetBuyMultiplier();
		}

		/// <summary>
		/// Always 1.5 in practice, since the buy multiplier is at most 1.0 and the max picks 1.5.
		/// </summary>
		public float GetDefaultSellMultiplier()
		{
			return Mathf.Max( 1.5f, GetDefaultBuyMultiplier() );
		}

		/// <summary>
		/// Taking the larger of the two keeps a store's asking price from dropping below what the
		/// same store pays for the item.
		/// </summary>
		public float GetSellMultiplier( Store store )
		{
			if(store == null)
			{
				return GetDefaultSellMultiplier();
			}
			return Mathf.Max( store.GetSellMultiplier(), GetBuyMultiplier( store ) );
		}

		/// <summary>
		/// Sell values use the buy multiplier and the floor variant, buy values use the sell
		/// multiplier and the ceil variant; e.g. a stack worth 30 sells for 6 and buys for 45 at
		/// the defaults, or sells for 30 when it can sell for full value.
		/// </summary>
		public OnyxInt GetDefaultSellValue()
		{
			return GetValue().MultiplyAndFloor( GetDefaultBuyMultiplier() );
		}

		public OnyxInt GetSingleItemDefaultSellValue()
		{
			return GetSingleItemValue().MultiplyAndFloor( GetDefaultBuyMultiplier() );
		}

		public OnyxInt GetDefaultBuyValue()
		{
			return GetValue().MultiplyAndCeil( GetDefaultSellMultiplier() );
		}

		public OnyxInt GetSingleItemDefaultBuyValue()
		{
			return GetSingleItemValue().MultiplyAndCeil( GetDefaultSellMultiplier() );
		}

		/// <summary>
		/// A null store falls back to the default multipliers; the same pattern repeats in the
		/// single-item and buy-value variants below.
		/// </summary>
		public OnyxInt GetSellValue( Store store )
		{
			if(store == null)
			{
				return GetDefaultSellValue();
			}

			return GetValue().MultiplyAndFloor( GetBuyMultiplier( store ) );
		}

		public OnyxInt GetSingleItemSellValue( Store store )
		{
			if (store == null)
			{
				return GetSingleItemDefaultSellValue();
			}

			return GetSingleItemValue().MultiplyAndFloor( GetBuyMultiplier( store ) );
		}

		/// <summary>
		/// Store defaults to null, so a call with no arguments returns the default buy price.
		/// </summary>
		public OnyxInt GetBuyValue( Store store = null )
		{
			if (store == null)
			{
				return GetDefaultBuyValue();
			}

			return GetValue().MultiplyAndCeil( GetSellMultiplier( store ) );
		}

		public OnyxInt GetSingleItemBuyValue( Store store )
		{
			if (store == null)
			{
				return GetSingleItemDefaultBuyValue();
			}

			return GetSingleItemValue().MultiplyAndCeil( GetSellMultiplier( store ) );
		}

		

		/// <summary>
		/// Equippable and currency items get only the game data's stat block; every other item gets
		/// the value line first and then the stat block on the next line.
		/// </summary>
		public string GetStatBlock(GameObject owner)
		{
			if(!ItemData.IsNullOrEmpty() && ItemData as EquippableGameData != null)
			{
				return ItemData.GetStatBlockHelper(this, owner);
			}

			// if the item is currency it has no value
			if (ItemData.IsCurrency)
			{
				return ItemData.GetStatBlockHelper(this, owner);
			}

			return GetValueBlock() + "\n" + ItemData.GetStatBlockHelper(this, owner);
		}

		public virtual string GetTypeBlock()
		{
			if (ItemData.IsIngredient)
			{
				return GuiStringTable.GetText( 4978 ); // "Ingredient"
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Shows the default single-item sell value, not a whole-stack or store-specific price, and
		/// replaces it entirely with a quest label for quest items.
		/// </summary>
		public string GetValueBlock()
		{
			if (ItemData.IsQuestItem)
			{
				return GuiStringTable.GetText( 4803 ); // "Quest Item"
			}
			else
			{
				return StatBlockUtils.FormatPropertyWC( GuiStringTable.GetText( 2576 ), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format( 466, GetSingleItemDefaultSellValue().ToStringObfuscate() ) );
			}
		}

		/// <summary>
		/// A negative text ID means no description, giving an empty string; the tactical text is
		/// used only when tactical mode is on and a tactical ID exists.
		/// </summary>
		public virtual string GetFlavorText()
		{
			if(ItemData.DescriptionText >= 0)
			{
				if (!TacticalModeManager.IsTacticalModeEnabled || ItemData.DescriptionTextTactical < 0)
				{
					return ItemData.GetDescriptionText();
				}
				else
				{
					return ItemData.GetDescriptionTextTactical();
				}
			}
			return string.Empty;
		}

		public virtual StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
		{
			return stringEffects;
		}

		/// <summary>
		/// Long descriptions over 600 characters, or any item with a pencil sketch, get the large
		/// inspect window.
		/// </summary>
		public virtual InspectWindowType GetInspectWindowType()
		{
			string text = ItemData.GetDescriptionText();
			if (text.Length > 600 || string.IsNullOrEmpty(ItemData.PencilSketchTexture) == false)
			{
				return InspectWindowType.Large;
			}
			else
			{
				return InspectWindowType.Small;
			}
		}

		/// <summary>
		/// Builds the hover tooltip from sections joined by blank lines: type and stat block,
		/// pickpocket status for original NPC items, the vendor's locked text, and the right-click
		/// hint, which is always present.
		/// </summary>
		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			StringBuilder text = new StringBuilder();

			// add item description
			string itemDescription = ItemData.GetStatBlockHelper( this, owner, StatusEffectFormatMode.Tooltip, advancedMode ).Trim();
			// Type and description are trimmed so empty sections add no stray newlines.
			string type = GetTypeBlock().Trim();

			if(type.Length > 0 )
			{
				text.Append( type );
				text.Append( "\n" );
			}
			text.Append( itemDescription );

			// add pickpocketing bits
			if (IsPickpocket() && Original)
			{
				// Separators are added only after existing text, so a tooltip never starts with
				// blank lines.
				if(text.Length > 0 )
				{
					text.Append( "\n\n" );
				}

				// Hidden items show in red the skill value they need; allowed items show the
				// transfer hint.
				if (!IsPickpocketAllowed())
				{
					text.Append( TextTagging.CreateColorTag( Color.red ) );
					text.Append( GuiStringTable.GetText( 2745 ) ); // Hidden
					text.Append( "\n" );
					// The required value comes from the owning NPC, or from the filter-type
					// modifier when there is none.
					text.Append( GuiStringTable.Format( 76, GetPickpocketAllowedValue(), SkillManager.SleightOfHandSkill.GetDisplayName() ) );
					text.Append( "</color>" );
				}
				else
				{
					text.Append( GuiStringTable.GetText( 2747 ) ); // Shift click to add/remove from Item Transfer to Inventory window.
				}
			}

			// add locked item description
			if (LockedVisible && UISingletonHudWindow<UIStoreManager>.Instance != null && UISingletonHudWindow<UIStoreManager>.Instance.Vendor != null)
			{
				// Locked text appears only while the store window is open with a vendor set; an
				// empty vendor text adds nothing.
				string lockedDescriptionText = UISingletonHudWindow<UIStoreManager>.Instance.Vendor.GetLockedDescriptionText();
				if( !string.IsNullOrEmpty(lockedDescriptionText) )
				{
					if(text.Length > 0 )
					{
						text.Append( "\n\n" );
					}
					text.Append( TextTagging.CreateColorTag( Color.red ) );
					text.Append( lockedDescriptionText );
					text.Append( "</color>" );
				}
			}

			// add right click for details text
			if (text.Length > 0 )
			{
				return text + "\n\n" + GuiStringTable.RightClickForDetails();
			}
			else
			{
				return GuiStringTable.RightClickForDetails();
			}


		}

		/// <summary>
		/// A non-empty override name replaces the data name for every gender.
		/// </summary>
		public virtual string GetName( Gender gender )
		{
			// if we have an overridden display name, use that instead
			if (!string.IsNullOrEmpty( OverrideDisplayName ))
			{
				return OverrideDisplayName;
			}

			return ItemData.GetName( gender );
		}

		/// <summary>
		/// The small icon name, override first, is the key into the dynamic item-icon atlas.
		/// </summary>
		public SpriteKey GetSpriteIcon()
		{
			return UIAtlasManager.Instance.GetKeyForDynamicSprite( DynamicAtlasType.ItemIcons, IconSmallTexture );
		}

		#region ICharacterAspect
		/// <summary>
		/// Items supply no status-effect origin, no owning object and no keywords; these members
		/// return null, false or an empty sequence.
		/// </summary>
		public IStatusEffectOrigin GetOrigin()
		{
			return null;
		}

		public virtual GameObject GetStatusEffectOriginGameObjectOwner()
		{
			return null;
		}

		public float GetStatusEffectDurationOverride()
		{
			//0 is default to let the game data control it
			return 0.0f;
		}

		public void OnEffectClear(StatusEffectInstance statusEffect)
		{
			//Nothing generalized to do here
		}

		public bool HasKeyword( KeywordGameData keyword )
		{
			return false;
		}

		/// <summary>
		/// An iterator that yields nothing, so callers get an empty sequence rather than null.
		/// </summary>
		public IEnumerable<KeywordGameData> GetKeywords()
		{
			yield break;
		}

		public bool HasAdditionalStatusEffectKeyword( KeywordGameData keyword )
		{
			return false;
		}

		public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords()
		{
			yield break;
		}
		#endregion // ICharacterAspect

		/// <summary>
		/// Used to help synergies like MUGSHOT_UI_ITEM_CARD_ABSORPTION_HELM target the person that is equipped 
		/// with the item during an attack event
		/// </summary>
		/// <returns></returns>
		public FormattableTarget GetSelfTarget()
		{
			// Delegates wholly to the game data, so an item instance adds nothing of its own to
			// the target.
			return ItemData.GetSelfTarget();
		}

		public override void PostLoad()
		{
			base.PostLoad();

			// Loaded items go through the same Initialize as new ones, so their audio data is
			// loaded after the base post-load step.
			Initialize();
		}

		/// <summary>
		/// Wraps an item to show it as equipped in the UI, reusing its name and icon and prefixing
		/// its tooltip with a colored header line.
		/// </summary>
		public class UIEquippedItem : IAbilityTooltipContent, IDisplayName, IIcon
		{
			public Item Item;

			public UIEquippedItem( Item item )
			{
				Item = item;
			}

			public virtual string GetTooltipContent( GameObject owner, bool advancedMode )
			{
				// The shared static builder is cleared first, and its contents are turned into a
				// string before the method returns, so no text carries over into the next tooltip.
				Item.s_stringBuilder.Clear();
				Item.s_stringBuilder.AppendLine( TextTagging.CreateColorTag( "9AABFF" ) + GuiStringTable.Format( 1731, GuiStringTable.GetText( 1648 ) ) + "</color>" );
				Item.s_stringBuilder.AppendLine( Item.GetTooltipContent( owner, advancedMode ).Trim() );
				return Item.s_stringBuilder.ToString();
			}

			public string GetName( Gender gender )
			{
				return Item.GetName( gender );
			}

			public SpriteKey GetSpriteIcon()
			{
				return Item.GetSpriteIcon();
			}
		}
	}

}
