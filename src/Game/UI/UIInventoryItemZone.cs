/*
 * Decides whether items may be placed, taken or moved in an inventory drop zone by comparing
 * required access levels with the current combat and docking state. It routes item additions and
 * removals through abstract hooks that subclasses implement. The base zone gathers its child slots
 * at awake, reloads them on every enable, and raises added and removed callbacks around the hooks.
 * The ship equipment zone follows whichever ship configuration its parent selector holds,
 * resubscribes to that ship's upgrade and crew events on each selection change, and maps each slot
 * to an upgrade or a crew member. A helper copies slot type and index into a grid item and picks
 * its icon sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Onyx;
using Game.GameData;
using System.Linq;

namespace Game.UI
{
	/// <summary>
	/// Pair of minimum levels; access is granted only when the current state satisfies both the
	/// character-side level and the ship-side level.
	/// </summary>
	[Serializable]
	public class AccessLevelKey
	{
		public AccessLevel AccessLevel;
		public ShipAccessLevel ShipAccessLevel;

		public AccessLevelKey( AccessLevel accessLevel, ShipAccessLevel shipAccessLevel )
		{
			this.AccessLevel = accessLevel;
			this.ShipAccessLevel = shipAccessLevel;
		}

		public bool CanAccess
		{
			get
			{
				// Both comparisons use the enums' numeric order, so a required value at or below
				// the current one passes; the debug flag pins the current levels to Rest and
				// DockedAtShipyard.
				return this.AccessLevel <= UIInventoryItemZone.GetCurrentAccessLevel() && this.ShipAccessLevel <= UIInventoryItemZone.GetCurrentShipAccessLevel();
			}
		}

		public string GetAccessError()
		{
			// The character-side level is checked first, so when both fail only the character-side
			// message is returned; a ship message appears only when character access passes.
			if ( this.AccessLevel > UIInventoryItemZone.GetCurrentAccessLevel() )
			{
				switch ( this.AccessLevel )
				{
					case AccessLevel.Rest:
						return GuiStringTable.GetText( 216 );
					case AccessLevel.InField:
						return GuiStringTable.GetText( 215 );
				}
			}
			else if ( this.ShipAccessLevel > UIInventoryItemZone.GetCurrentShipAccessLevel() )
			{
				switch ( this.ShipAccessLevel )
				{
					case ShipAccessLevel.DockedAtShipyard:
						return GuiStringTable.GetText( 4357 );
					case ShipAccessLevel.Docked:
						return GuiStringTable.GetText( 4356 );
					case ShipAccessLevel.Anchored:
						return GuiStringTable.GetText( 4355 );
					case ShipAccessLevel.AtSea:
						return GuiStringTable.GetText( 215 );
				}
			}

			// Reached when access is allowed or when the required level has no message case here,
			// so callers get an empty string rather than null.
			return String.Empty;
		}
	}

	/// <summary>
	/// Base for drop zones; subclasses supply removal, capacity and insertion through the abstract
	/// Impl methods, and callers go through the public wrappers so the added and removed callbacks
	/// fire.
	/// </summary>
	public abstract class UIInventoryItemZone : OnyxBehavior
	{
		public delegate void ItemSwapDelegate( Item baseItem, OnyxInt quantity );
		public ItemSwapDelegate OnItemRemoved, OnItemAdded;

		[EnumFlags]
		public ItemFilter RemovalLocked = ItemFilter.None; // Can NOT take items out
		[EnumFlags]
		public ItemFilter InsertionLocked = ItemFilter.None; // Can NOT put items in
		[Tooltip( "If set, the UI will ask the player to split infinite stacks dropped here, even if the inventory would allow it." )]
		public bool NoInfiniteStacks = false; // If set, the UI will ask for a stack split when InfiniteStacking == true.

		[Tooltip( "Minimum access levels at which items can be placed here." )]
		public AccessLevelKey ExternalPlaceRestriction;
		[Tooltip( "Minimum access levels at which items can be taken out of here." )]
		public AccessLevelKey ExternalTakeRestriction;
		[Tooltip( "Minimum access levels at which items can be moved between slots within a zone." )]
		public AccessLevelKey InternalMoveRestriction;

		[Obsolete( "Use ExternalPlaceRestriction instead." )]
		[HideInInspector]
		public AccessLevel RestrictExternalPlace = AccessLevel.InField;
		[Obsolete( "Use ExternalTakeRestriction instead." )]
		[HideInInspector]
		public AccessLevel RestrictExternalTake = AccessLevel.InField;
		[Obsolete( "Use InternalMoveRestriction instead." )]
		[HideInInspector]
		public AccessLevel RestrictInternalMove = AccessLevel.InField;

		public bool AllowMultiDrop = true;

		public static bool DebugDisableRestrictions = false;

		public UIInventoryItemZone[] RestrictTransferTo; // If not null, can only drag items that are being transferred to one of the zones listed in this array.
		public UIInventoryItemZone[] ProhibitTransferTo; // If not null, cannot drag items that are being transferred to one of the zones listed in this array

		/// <summary>
		/// Slots under this zone, filled from the hierarchy at awake and extended by RegisterChild;
		/// subclasses iterate it to reload slots.
		/// </summary>
		protected List<UIInventoryBaseGridItem> m_children = new List<UIInventoryBaseGridItem>();

		// Tells the zone whether it is an external container.
		public bool IsExternalContainer = false;

		protected abstract Item RemoveItemImpl( Item item, UIInventoryBaseGridItem where );
		protected abstract OnyxInt CanAddItemImpl( Item item, UIInventoryGridItem where );
		protected abstract Item AddItemImpl( Item item, UIInventoryGridItem where );

		public abstract void Reload();
		public virtual bool IsStore
		{
			get { return false; }
		}

		// Lets higher level code specify pickpocketing context for items being removed.
		public PickpocketType Pickpocket
		{
			get;
			set;
		}

		/// <summary>
		/// Migrates the obsolete single-level fields: any value other than Nil is copied into the
		/// matching key's AccessLevel and the old field is reset to Nil, so the copy happens once
		/// and later inspector edits to the key are not overwritten; since the obsolete fields
		/// default to InField, a fresh component gets InField copied on its first validation.
		/// </summary>
		protected override void OnyxValidate()
		{
			base.OnyxValidate();

			if ( this.RestrictExternalPlace != AccessLevel.Nil )
			{
				this.ExternalPlaceRestriction.AccessLevel = this.RestrictExternalPlace;
				this.RestrictExternalPlace = AccessLevel.Nil;
			}

			if ( this.RestrictExternalTake != AccessLevel.Nil )
			{
				this.ExternalTakeRestriction.AccessLevel = this.RestrictExternalTake;
				this.RestrictExternalTake = AccessLevel.Nil;
			}

			if ( this.RestrictInternalMove != AccessLevel.Nil )
			{
				this.InternalMoveRestriction.AccessLevel = this.RestrictInternalMove;
				this.RestrictInternalMove = AccessLevel.Nil;
			}
		}

		/// <summary>
		/// Outside combat the character-side level is always Rest, and the debug flag forces Rest
		/// even during combat.
		/// </summary>
		public static AccessLevel GetCurrentAccessLevel()
		{
			if ( UIInventoryItemZone.DebugDisableRestrictions )
			{
				return AccessLevel.Rest;
			}

			return GameState.InCombat ? AccessLevel.InCombat : AccessLevel.Rest;
		}

		/// <summary>
		/// Checked in priority order: debug flag, ship combat encounter, current map being a city,
		/// then the crew manager's docked state, with AtSea as the fallback.
		/// </summary>
		public static ShipAccessLevel GetCurrentShipAccessLevel()
		{
			if ( UIInventoryItemZone.DebugDisableRestrictions )
			{
				return ShipAccessLevel.DockedAtShipyard;
			}

			if ( ShipDuelManager.IsInCombatEncounter() )
			{
				return ShipAccessLevel.InCombat;
			}

			// Standing on a city map counts as docked whatever DockedState says, and that city
			// alone decides shipyard access.
			CityGameData city = UICityMapManager.GetCityForMap( GameState.Instance.CurrentMap );

			if ( !DataObject.IsNullOrEmpty( city ) )
			{
				return city.HasShipyard ? ShipAccessLevel.DockedAtShipyard : ShipAccessLevel.Docked;
			}
			else if ( ShipCrewManager.Instance.DockedState == ShipDockedState.AtLanding )
			{
				return ShipAccessLevel.Anchored;
			}
			else if ( ShipCrewManager.Instance.DockedState == ShipDockedState.AtCity )
			{
				if ( GameState.BackerBetaMode )
				{
					return ShipAccessLevel.DockedAtShipyard; // Build 'em all!
				}
				else
				{
					// For AtCity the city is looked up from the docked location instead of the
					// current map; if no city is found or it has no shipyard, the result is plain
					// Docked.
					CityGameData dockedCity = UICityMapManager.GetCityForMap( ShipCrewManager.Instance.DockedLocation as MapGameData );

					if ( dockedCity != null && dockedCity.HasShipyard )
					{
						return ShipAccessLevel.DockedAtShipyard;
					}

					return ShipAccessLevel.Docked;
				}
			}
			else
			{
				return ShipAccessLevel.AtSea;
			}
		}

		/// <summary>
		/// Object that owns this inventory zone.
		/// </summary>
		public System.Object OwnerObject { get; protected set; }

		/// <summary>
		/// GameObject that owns this inventory zone, if OwnerObject is a GameObject.
		/// </summary>
		public GameObject OwnerGameObject
		{
			get
			{
				// Yields null whenever the owner is not a GameObject, as when the ship equipment
				// zone stores a ship configuration.
				return OwnerObject as GameObject;
			}
			protected set
			{
				OwnerObject = value;
			}
		}

		public virtual bool IsInventoryOfType<T>()
			where T : BaseInventory
		{
			return false;
		}

		public virtual bool InfiniteStacking
		{
			get { return false; }
		}

		/// <summary>
		/// Whether the UI can show a prompt to split the stack, even if NoInfiniteStacks == false.
		/// </summary>
		public bool InfiniteStackingInput
		{
			get
			{
				// For example, an infinite-stacking zone with NoInfiniteStacks set returns false
				// here.
				return InfiniteStacking && !NoInfiniteStacks;
			}
		}

		/// <summary>
		/// Whether we care about changes happening in individual slots.
		/// If this is false, we can ignore OnSlotChanged / OnSlotLocked / OnSlotUnlocked, and don't have to iterate over every slot.
		/// </summary>
		public virtual bool CareAboutIndividualSlots
		{
			get
			{
				return true;
			}
		}

		protected override void OnyxAwake()
		{
			// Unity's default lookup skips inactive objects, so slots that are inactive at this
			// point join the list only through RegisterChild.
			m_children.AddRange( GetComponentsInChildren<UIInventoryBaseGridItem>() );

			base.OnyxAwake();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			// Reloads each time the zone is enabled, so slots reflect changes made while it was
			// hidden.
			Reload();
		}

		public virtual void RegisterChild( UIInventoryBaseGridItem child )
		{
			// The Contains check keeps a slot from being listed twice when it registers after
			// already being found at awake.
			if( !m_children.Contains( child ) )
			{
				m_children.Add( child );
			}
		}

		public virtual void UnregisterChild( UIInventoryBaseGridItem child )
		{
			m_children.Remove( child );
		}

		public Item RemoveItem( Item item, UIInventoryBaseGridItem where )
		{
			Item retItem = this.RemoveItemImpl( item, where );

			// The callback gets the item the hook actually returned and that item's stack size,
			// and it is skipped when the hook returned null, as on a failed removal.
			if ( retItem != null && OnItemRemoved != null )
				OnItemRemoved( retItem, retItem.StackSize );

			return retItem;
		}

		public bool CanAddFullStack( Item item, UIInventoryGridItem where )
		{
			// A null item always counts as fitting.
			if ( item == null )
			{
				return true;
			}

			// The hook returns how many units fit; for example, a stack of 5 where the hook
			// returns 3 gives false, and the ship equipment hook, which returns at most 1, passes
			// only stacks of size 1 or less.
			return this.CanAddItemImpl( item, where ) >= item.StackSize;
		}

		public OnyxInt CanAddItem( Item item, UIInventoryGridItem where )
		{
			return this.CanAddItemImpl( item, where );
		}

		public virtual bool IsItemGhosted( UIInventoryGridItem where )
		{
			return false;
		}

		public Item AddItem( Item item, UIInventoryGridItem where )
		{
			if ( item == null ) return null;
			// The added callback fires before the hook runs and reports the incoming stack size,
			// whatever the hook then accepts; the return value is what the hook hands back, such
			// as an item swapped out of the slot.
			if ( OnItemAdded != null ) OnItemAdded( item, item.StackSize );
			return this.AddItemImpl( item, where );
		}
	}

	/// <summary>
	/// Equipment zone for the ship chosen by the parent selector; each slot maps to an upgrade slot
	/// or a crew slot of that ship, and changes go straight to the ship configuration.
	/// </summary>
	public class UIInventoryShipEquipment : UIInventoryItemZone
	{
		private ISelectAnObject<ShipConfiguration> m_parentSelector;
		/// <summary>
		/// The ship whose events are currently subscribed, kept so the handlers can be removed from
		/// the right ship when the selection changes or this object is destroyed.
		/// </summary>
		private ShipConfiguration	m_subscribedObject;

		public ShipConfiguration SelectedObject
		{
			get
			{
				return m_parentSelector.SelectedObject;
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Runs after base awake so the child slot list already exists when the first reload
			// fills the slots.
			m_parentSelector = UIWindowManager.FindParentISelectAnObject<ShipConfiguration>( transform );
			m_parentSelector.OnSelectedObjectChanged.Subscribe( OnSelectedObjectChanged );
			// Called once directly to subscribe to and load whichever ship is selected at startup.
			OnSelectedObjectChanged();
		}
		protected override void OnyxDestroy()
		{
			if ( this.m_subscribedObject != null )
			{
				this.m_subscribedObject.OnUpgradeChanged.Unsubscribe( OnUpgradeChanged );
				this.m_subscribedObject.CrewLayout.OnCrewChanged.Unsubscribe( OnCrewChanged );

				this.m_subscribedObject = null;
			}

			base.OnyxDestroy();
		}

		private void OnSelectedObjectChanged()
		{
			// Handlers are removed from the previous ship before being attached to the new one, so
			// changes to the old ship no longer reload these slots.
			if ( m_subscribedObject != null )
			{
				m_subscribedObject.OnUpgradeChanged.Unsubscribe( OnUpgradeChanged );
				m_subscribedObject.CrewLayout.OnCrewChanged.Unsubscribe( OnCrewChanged );
			}

			if ( m_parentSelector.SelectedObject != null )
			{
				m_parentSelector.SelectedObject.OnUpgradeChanged.Subscribe( OnUpgradeChanged );
				m_parentSelector.SelectedObject.CrewLayout.OnCrewChanged.Subscribe( OnCrewChanged );
			}

			m_subscribedObject = m_parentSelector.SelectedObject;

			// The owner becomes the ship configuration, or null when nothing is selected, so
			// OwnerGameObject is null for this zone.
			OwnerObject = m_subscribedObject;

			Reload();
		}

		private void OnUpgradeChanged( ShipUpgradeSlotKey slotKey )
		{
			// Only slots bound to the changed upgrade slot key are reloaded, while crew changes
			// reload every slot.
			Reload( slotKey );
		}

		private void OnCrewChanged( ShipCrewLayout sender )
		{
			Reload();
		}

		protected override Item RemoveItemImpl( Item item, UIInventoryBaseGridItem where )
		{
			// The slot kind and the item type must agree; a crew member taken from an upgrade slot
			// falls through to the error branch.
			if( where.ShipUpgradeSlot != ShipUpgradeSlotType.None && item is ShipUpgradeItem )
			{
				ItemAudioManager.Instance.Play( item, InventoryActionType.Pickup );
				// The result is whatever the ship configuration hands back from unequipping, and
				// it becomes the value passed to OnItemRemoved.
				item = m_parentSelector.SelectedObject.UnequipUpgrade( (ShipUpgradeItem)item );

				// Stats are refreshed after each change so the displayed ship values match the new
				// equipment.
				UISingletonHudWindow<UIShipManagementManager>.Instance.ReloadStats();

				return item;
			}
			else if( where.ShipCrewSlot != ShipCrewJobType.None && item is ShipCrewMember )
			{
				ItemAudioManager.Instance.Play( item, InventoryActionType.Pickup );
				item = m_parentSelector.SelectedObject.CrewLayout.UnequipCrew( (ShipCrewMember)item );

				UISingletonHudWindow<UIShipManagementManager>.Instance.ReloadStats();

				return item;
			}
			else
			{
				Debug.LogError("Tried to remove an item that wasn't the right type.");

				return null;
			}
		}

		/// <summary>
		/// Each slot holds one item, so capacity is 1 when the item fits and 0 otherwise; upgrade
		/// slots ask the ship whether that upgrade fits this slot key, while crew slots accept any
		/// crew member.
		/// </summary>
		protected override OnyxInt CanAddItemImpl( Item item, UIInventoryGridItem where )
		{
			if( where.ShipUpgradeSlot != ShipUpgradeSlotType.None )
			{
				ShipUpgradeItem shipUpgrade = item as ShipUpgradeItem;

				if( shipUpgrade != null && m_parentSelector.SelectedObject.CanEquipUpgrade( where.GetShipUpgradeSlotKey(), shipUpgrade ) )
				{
					return 1;
				}

				return 0;
			}
			else if( where.ShipCrewSlot != ShipCrewJobType.None )
			{
				return (item is ShipCrewMember) ? 1 : 0;
			}
			else
			{
				return 0;
			}
		}

		protected override Item AddItemImpl( Item item, UIInventoryGridItem where )
		{
			// Uses Unity's object truth test, so a destroyed slot counts as missing; the item is
			// returned unchanged so the caller still holds it.
			if( !where )
			{
				Debug.LogError("UIInventoryShipEquipment requires 'where' slot to be passed.");

				return item;
			}

			if( where.ShipUpgradeSlot != ShipUpgradeSlotType.None && item is ShipUpgradeItem )
			{
				ItemAudioManager.Instance.Play( item, InventoryActionType.Equip );
				// The returned value is the upgrade that was in that slot before, handed back to
				// the caller as the swapped-out item.
				ShipUpgradeItem swappedUpgrade = m_parentSelector.SelectedObject.EquipUpgrade( where.GetShipUpgradeSlotKey(), (ShipUpgradeItem)item );
			
				UISingletonHudWindow<UIShipManagementManager>.Instance.ReloadStats();

				return swappedUpgrade;
			}
			else if( where.ShipCrewSlot != ShipCrewJobType.None && item is ShipCrewMember )
			{
				ItemAudioManager.Instance.Play( item, InventoryActionType.Equip );
				ShipCrewMember swappedCrew = m_parentSelector.SelectedObject.CrewLayout.EquipCrew( where.GetShipCrewSlotKey(), (ShipCrewMember)item );

				UISingletonHudWindow<UIShipManagementManager>.Instance.ReloadStats();

				ShipManager.OnShipCrewChanged.Trigger( where.ShipCrewSlot );

				// The achievement stat is set only when the tracker exists and this change leaves
				// every crew slot of the ship filled.
				if ( AchievementTracker.Instance && m_parentSelector.SelectedObject.CrewLayout.AreAllCrewSlotsFilled() )
				{
					AchievementTracker.Instance.ForceSetTrackedStat( TrackedAchievementStat.AssignedCrewToAllSlotsOfAShip, 1 );
				}

				return swappedCrew;
			}
			else
			{
				Debug.LogError("Tried to equip an item that wasn't the right type.");

				// Returning the input item means nothing was equipped and the caller keeps it.
				return item;
			}
		}
		
		public override void RegisterChild( UIInventoryBaseGridItem child )
		{
			base.RegisterChild( child );

			UIInventoryGridItem gridItem = child as UIInventoryGridItem;
			if( gridItem != null )
			{
				// A slot registered after awake is filled at once instead of waiting for the next
				// Reload.
				LoadItem( gridItem );
			}
		}

		public override void Reload()
		{
			foreach( UIInventoryBaseGridItem child in m_children )
			{
				UIInventoryGridItem gridItem = child as UIInventoryGridItem;

				if( gridItem != null )
				{
					LoadItem( gridItem );
				}
			}
		}

		public void Reload( ShipUpgradeSlotKey slotKey )
		{
			foreach( UIInventoryBaseGridItem child in m_children )
			{
				UIInventoryGridItem gridItem = child as UIInventoryGridItem;

				if( gridItem != null && child.GetShipUpgradeSlotKey() == slotKey )
				{
					LoadItem( gridItem );
				}
			}
		}

		/// <summary>
		/// Returns the single active slot that accepts the upgrade type; no match or a second match
		/// both give null, so two enabled slots that take Cannons return null.
		/// </summary>
		public UIInventoryBaseGridItem GetUniqueGridItemForType( ShipUpgradeType upgradeType )
		{
			UIInventoryBaseGridItem uniqueGridItem = null;

			foreach( UIInventoryBaseGridItem child in m_children )
			{
				if( child.isActiveAndEnabled && child.ShipUpgradeSlot.CanAcceptType( upgradeType ) )
				{
					if( uniqueGridItem == null )
					{
						uniqueGridItem = child;
					}
					else
					{
						return null;
					}
				}
			}

			return uniqueGridItem;
		}

		private void LoadItem( UIInventoryGridItem grid )
		{
			if( grid == null )
			{
				throw new ArgumentNullException( "grid" );
			}

			if( grid.ShipUpgradeSlot != ShipUpgradeSlotType.None )
			{
				// The slot is blocked and emptied when no ship is selected or the selected ship
				// lacks this slot key, so one layout can show ships with different slot sets.
				if( m_parentSelector == null || m_parentSelector.SelectedObject == null || !m_parentSelector.SelectedObject.HasSlot( grid.GetShipUpgradeSlotKey() ) )
				{
					grid.Block();
					grid.SetItem( null );
				}
				else if( !grid.GetShipUpgradeSlotKey().IsInvalid )
				{
					grid.Unblock();
					grid.SetItem( m_parentSelector.SelectedObject.GetUpgradeInSlot( grid.GetShipUpgradeSlotKey() ) );
				}
			}
			else if( grid.ShipCrewSlot != ShipCrewJobType.None )
			{
				if( m_parentSelector == null || m_parentSelector.SelectedObject == null || !m_parentSelector.SelectedObject.HasSlot( grid.GetShipCrewSlotKey() ) )
				{
					grid.Block();
					grid.SetItem( null );
				}
				else if( grid.GetShipCrewSlotKey().IsValid )
				{
					grid.Unblock();
					grid.SetItem( m_parentSelector.SelectedObject.CrewLayout.GetCrewInSlot( grid.GetShipCrewSlotKey() ) );
				}
			}
		}
	}

	/// <summary>
	/// Copies its slot type and index onto the grid item on the same object and sets up that slot's
	/// icons.
	/// </summary>
	[RequireComponent( typeof( UIInventoryBaseGridItem ) )]
	public class UIInventoryShipUpgradeGridItemHelper : OnyxBehavior
	{
		public ShipUpgradeSlotType	SlotType;
		public int					SlotIndex;
		public bool					FlipIcon;

		private UIInventoryBaseGridItem	m_gridItem;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			UpdateEquipmentIcon();
		}

		protected override void OnyxValidate()
		{
			base.OnyxValidate();

			m_gridItem = GetComponent<UIInventoryBaseGridItem>();
			m_gridItem.ShipUpgradeSlot = SlotType;
			m_gridItem.SlotIndex = SlotIndex;

			// Expects a child named Icon; only the sign of the x scale changes, so 1.5 becomes
			// -1.5 with FlipIcon and stays 1.5 without it.
			Transform sprite = transform.Find("Icon").transform;

			Vector3 newScale = sprite.localScale;
			if( FlipIcon )
			{
				newScale.x = -Mathf.Abs( newScale.x );
			}
			else
			{
				newScale.x = Mathf.Abs( newScale.x );
			}

			// Writes only when the value differs, so repeated validation leaves the transform
			// untouched.
			if( newScale != sprite.localScale )
			{
				sprite.localScale = newScale;
			}
		}

		private void UpdateEquipmentIcon()
		{
			Transform equipmentIcon = transform.Find( "GSI_EquipmentIcon" );

			if( equipmentIcon )
			{
				UISprite sprite = equipmentIcon.GetComponent<UISprite>();
				if( sprite && UIAtlasManager.Instance )
				{
					sprite.atlas = UIAtlasManager.Instance.GameSystemIcons;

					// Every slot whose upgrade type is Cannons shares one sprite and the Sails
					// slot has its own; other slots build the name from the lower-cased upgrade
					// type name.
					if ( SlotType.GetUpgradeType() == ShipUpgradeType.Cannons )
					{
						sprite.spriteName = "ic_ship_cannon";
					}
					else if ( SlotType == ShipUpgradeSlotType.Sails )
					{
						sprite.spriteName = "ic_ship_sail";
					}
					else
					{
						sprite.spriteName = "ic_ship_" + SlotType.GetUpgradeType().ToString().ToLowerInvariant();
					}
				}
			}
		}
	}
}
