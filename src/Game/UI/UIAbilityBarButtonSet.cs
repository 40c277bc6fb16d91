/*
 * Builds one group of ability-bar buttons for the character chosen by the parent selector. Each
 * Add method inspects that character's abilities, items, equipment or components and creates the
 * matching buttons. Every button goes through the private AddButton chain, which obtains it from
 * UIAbilityBar.Instance, records it in m_buttons, and then sets its visuals, action and alpha in
 * that order. Static predicate factories decide which abilities belong to the spell, modal,
 * class-pool or other groups, and callers pass them into AddAbilityButtons. Clear returns the
 * buttons to the bar's pool or destroys them, and it runs again when the set is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// Most Add methods read ParentSelector.SelectedObject without a null check, so they need a
	/// selection to exist when called.
	/// </summary>
	public class UIAbilityBarButtonSet : UIParentSelectorListener<CharacterStats>
	{
		[UnityEngine.TooltipAttribute( "The object to parent clones to." )]
		public UnityEngine.GameObject ParentObject;
		public UIAbilityBarLeaderIcon LeaderIcon;
		public UISprite SetFramingBackground;
		public UISprite Divider;

		public UnityEngine.Vector2 FramePadding = new UnityEngine.Vector2( 9, 9 );

		/// <summary>
		/// Holds the buttons in creation order. GetButtonIndex and GetButtonByIndex index into this
		/// list, and Clear empties it.
		/// </summary>
		private List<UIAbilityBarButton> m_buttons = new List<UIAbilityBarButton>();

		/// <summary>
		/// Counts the child transforms of this object, not the entries of m_buttons.
		/// </summary>
		public int ButtonCount => transform.childCount;
		/// <summary>
		/// True only when at least one child exists and this object's own active flag is set.
		/// activeSelf ignores whether the parents are active.
		/// </summary>
		public bool Active => ButtonCount > 0 && gameObject.activeSelf;
		public UIAbilityBarRow Owner { get; set; }

		protected override void  OnyxDestroy()
		{
			// Buttons are released before the base teardown, so none stay listed once this set is
			// gone.
			Clear();

			base.OnyxDestroy();
		}
		public void SetLeaderIcon( CharacterClassGameData characterClass, int spellLevel, UIAbilityBarLeaderIcon.Mode mode )
		{
			// The icon is activated before Set, so a call after HideLeaderIcon shows it again.
			LeaderIcon.gameObject.SetActive( true );
			LeaderIcon.Set( characterClass, spellLevel, mode );
		}
		public void SetLeaderIcon( string sprite, string tooltip )
		{
			LeaderIcon.gameObject.SetActive( true );
			LeaderIcon.Set( sprite, tooltip );
		}
		public void HideLeaderIcon()
		{
			LeaderIcon.gameObject.SetActive( false );
		}
		public void SetDividerVisible( bool visible )
		{
			Divider.gameObject.SetActive( visible );
		}
		public void SetFrameBackgroundVisible( bool visible )
		{
			SetFramingBackground.gameObject.SetActive( visible );
		}
		public void Clear()
		{
			// Each button goes back to the shared bar's pool when the bar instance exists. When no
			// bar instance is available, the button's GameObject is destroyed directly.
			for( int ii = 0; ii < m_buttons.Count; ii++ )
			{
				if( UIAbilityBar.Instance )
				{
					UIAbilityBar.Instance.PoolButton( m_buttons[ii] );
				}
				else
				{
					ResourceManager.DestroyGameObject( m_buttons[ii].gameObject );
				}
			}
			// The list is emptied only after every button is released, so later Add calls start
			// indexing from zero.
			m_buttons.Clear();
		}
		public void AddMiscButtons( bool isSummon )
		{
			AddAICustButton();
		}
		public void AddMiscPopoutButtons( bool isSummon )
		{
			// Summons get none of these popout buttons.
			if( !isSummon )
			{
				AddWeaponSetPopoutButton();
				AddItemsPopoutButton();
				AddTalkToButton();
				AddTalkToItemButton();
			}
		}
		public void AddMultiselectionMiscButtons()
		{
			AddAICustButton();
			AddCraftingButton();
		}
		public void AddWeaponSetPopoutButton()
		{
			var component = ParentSelector.SelectedObject.GetComponent<Equipment>();

			// Only primary party members that have an Equipment component get the weapon-set
			// popout.
			if( component && SingletonBehavior<PartyManager>.Instance.GetPartyMemberType( ParentSelector.SelectedObject ) == PartyMemberType.Primary )
			{
				AddButton( AbilityBarButtonType.SubmenuWeaponSets );
			}
		}
		public void AddModalGroupPopoutButtons()
		{
			// When AnyX(2) holds for a group's abilities, the group collapses into one popout
			// button. Otherwise its abilities are added inline as cast buttons, and only the first
			// is made a radio button.
			foreach( ModalGroupGameData modalGroup in CustomGameDataLookup.GetAllModalGroups() )
			{
				var abilitiesInModalGroup = ParentSelector.SelectedObject.AbilityList.GetAbilities( GetIsModalAbilityPredicate(modalGroup) );
				if( abilitiesInModalGroup.AnyX( 2 ) )
				{
					AddModalGroupPopoutButton( modalGroup );
				}
				else
				{
					AddAbilityButtons( GetIsModalAbilityPredicate( modalGroup ), setup: ( button, index, ability ) =>
					{
						button.SetIsRadio( index == 0 );
					}, action: AbilityBarButtonType.CastAbility );
				}
			}
			// Modal abilities whose group equals ModalGroupGameData.Empty are added afterwards,
			// and each one is a radio button.
			AddAbilityButtons( GetIsModalAbilityPredicate( ModalGroupGameData.Empty ), setup: ( button, index, ability ) =>
				   {
					   button.SetIsRadio( true );
				   }, action: AbilityBarButtonType.CastAbility );
		}
		public void AddModalGroupPopoutButton( ModalGroupGameData modalGroup )
		{
			var button = AddButton( AbilityBarButtonType.SubmenuModalGroup, null, modalGroup );
			// The button shows the group's active modal if there is one. Otherwise it falls back
			// to the first modal ability of that group in ability-list order.
			var toggledAbility = ParentSelector.SelectedObject.GetActiveModal( modalGroup );
			if( toggledAbility != null )
			{
				button.SetVisuals( toggledAbility, UIInventoryBaseGridItem.GlowType.None );
			}
			else
			{
				for( var i = 0; i < ParentSelector.SelectedObject.AbilityList.Count; i++ )
				{
					var ability = ParentSelector.SelectedObject.AbilityList[i];
					if( ability.GenericAbilityData.IsModal && ability.GenericAbilityData.ModalGroup.Equals( modalGroup ) )
					{
						button.SetVisuals( ability, UIInventoryBaseGridItem.GlowType.None );
						break;
					}
				}
			}
		}
		public void AddAICustButton()
		{
			// The AI submenu button is skipped entirely while tactical mode is on.
			if( !TacticalModeManager.IsTacticalModeEnabled )
			{
				var button = AddButton( AbilityBarButtonType.SubmenuAIState, new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_ai_on"), null );
				button.SetIsRadio( false );
			}
		}
		public void AddCraftingButton()
		{
			var button = AddButton( AbilityBarButtonType.Crafting, new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_crafting_on"), null );
			button.SetIsRadio( false );
		}
		public void AddEnchantingButton()
		{
			var button = AddButton( AbilityBarButtonType.Enchanting, new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_enchanting_on"), null );
			button.SetIsRadio( false );
		}
		public void AddTalkToButton()
		{
			// The talk button appears only when the selected character has an NPCInteraction
			// component.
			if( ComponentUtils.GetComponent<NPCInteraction>( ParentSelector.SelectedObject ) )
			{
				var button = AddButton( AbilityBarButtonType.TalkTo );
				button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_talk" ), UIInventoryBaseGridItem.GlowType.None );
			}
		}
		public void AddTalkToItemButton()
		{
			var talkingItem = SingletonBehavior<TalkingItemManager>.Instance.GetTalkingItemEquippedBy( ParentSelector.SelectedObject.gameObject );
			if( talkingItem != null )
			{
				var button = AddButton( AbilityBarButtonType.TalkToItem );
				button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_talk" ), UIInventoryBaseGridItem.GlowType.None );
			}
		}
		public void AddAIToggles()
		{
			// Adds one button per AutoAttackState, from Off up to but not including Count, so enum
			// order sets button order. The state itself is each button's target.
			for( AutoAttackState state = AutoAttackState.Off; state < AutoAttackState.Count; state++ )
			{
				AddButton( AbilityBarButtonType.AIState, AutoAttackSettings.GetAbilityBarSprite( state ), state );
			}
		}
		public void AddEditGrimoireButton()
		{
			// The button is added only if a grimoire is found for the selected character's
			// GameObject, and its attached item becomes the target.
			var grimoire = Grimoire.Find( ParentSelector.SelectedObject.gameObject );
			if( grimoire != null )
			{
				var button = AddButton( AbilityBarButtonType.EditGrimoire, grimoire?.AttachedItem );
				button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "actionbar_edit_grimoire" ), UIInventoryBaseGridItem.GlowType.None );
			}
		}
		public void AddEditChantsButton()
		{
			var button = AddButton( AbilityBarButtonType.EditChants );
			button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "actionbar_edit_chant" ), UIInventoryBaseGridItem.GlowType.None );
		}
		public void AddItemsPopoutButton()
		{
			var button = AddButton( AbilityBarButtonType.SubmenuItems );
			button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "quickItems_S" ), UIInventoryBaseGridItem.GlowType.None );
		}
		public void AddEmpowerButton()
		{
			var button = AddButton( AbilityBarButtonType.Empower );
			button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "EmpowerSpiral" ), UIInventoryBaseGridItem.GlowType.None );
		}
		public void AddMartialClassPopoutButton( CharacterClassGameData characterClass )
		{
			var button = AddButton( AbilityBarButtonType.SubmenuClassPoolAbilities, null, characterClass );
			// The sprite name is built from the class DebugName, so each such class needs a
			// matching sprite in the action-bar atlas.
			button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "actionBar_TallClass_" + characterClass.DebugName ), UIInventoryBaseGridItem.GlowType.None );
		}
		public void AddAllSpellLevelPopoutButtons()
		{
			var stats = ParentSelector.SelectedObject;
			var maxSpellLevel = SpellMax.GetMaxSpellLevel( ParentSelector.SelectedObject );
			// Levels run from 1 through the maximum spell level inclusive. A level with no ability
			// passing GetCanBeShownInSpellBar gets no button. For example, a maximum of 3 with
			// nothing at level 2 yields buttons for levels 1 and 3.
			for( Int32 i = 1; i <= maxSpellLevel; i++ )
			{
				var filter = GetCanBeShownInSpellBar( i );
				if( stats.AbilityList.HasAbility( filter ) )
				{
					AddSpellLevelPopoutButton( i );
				}
			}
		}
		public void AddSpellLevelPopoutButton( Int32 spellLevel )
		{
			// The spell level is passed both as the icon argument and as the target index. The
			// blank sprite then replaces the visuals.
			var button = AddButton( AbilityBarButtonType.SubmenuSpells, spellLevel, null, spellLevel, UIInventoryBaseGridItem.GlowType.None );
			button.SetVisuals( new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "actionbar_spellcast_blank" ), UIInventoryBaseGridItem.GlowType.None );
		}
		public static Predicate<GenericAbility> GetCanBeShownInSpellBar( Int32 level )
		{
			// Matches non-passive, non-modal spells of exactly this level that do not come from
			// equipment and are not the second-wind ability. Unlike GetIsSpell, it ignores class.
			return ability =>
			{
				return ability.AbilityLevel == level &&
						!IsAthleticsAbility( ability ) &&
						!ability.IsPassiveOrModal &&
						ability.IsSpell &&
						ability.EquippableOrigin == null;
			};
		}
		public static Predicate<GenericAbility> GetIsSpell( CharacterClassGameData characterClass, Int32 level )
		{
			// Adds class and level filtering on top of ShowOnSpellBar, which also drops
			// accrued-resource spells and abilities granted by status effects.
			return ability =>
			{
				return ShowOnSpellBar( ability ) &&
					   ability.AbilityLevel == level &&
					   ability.AbilityClass == characterClass &&
					  !ability.IsPassiveOrModal &&
					   ability.EquippableOrigin == null;
			};
		}
		public void AddChantsPopoutButton()
		{
			var button = AddButton( AbilityBarButtonType.SubmenuChants, new SpriteKey( SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_roar" ), null );
			button.SetIsRadio( false );
		}
		public void AddChantButtons()
		{
			// Chants are keyed by UiIndex and always drawn from the selected character. The sort
			// pass in AddAbilityButtons then overrides the setup flag, so the lowest-keyed chant
			// ends up as the radio button.
			AddAbilityButtons( ability => ability is Chant, chant => ( (Chant)chant ).UiIndex, false, ParentSelector.SelectedObject, setup: ( button, index, ability ) =>
			{
				button.SetIsRadio( index == 0 );
			}, action: AbilityBarButtonType.CastAbility );
		}
		public static Predicate<GenericAbility> GetIsModalAbilityPredicate()
		{
			// Matches modal, non-passive, non-chant abilities in any modal group.
			return ability => ability.GenericAbilityData.IsModal && !(ability is Chant) && !ability.GenericAbilityData.IsPassive;
		}
		public static Predicate<GenericAbility> GetIsModalAbilityPredicate( ModalGroupGameData group )
		{
			// Same filter as above, limited to one modal group compared with Equals.
			return ability => ability.GenericAbilityData.IsModal && ability.GenericAbilityData.ModalGroup.Equals( group ) && !(ability is Chant) && !ability.GenericAbilityData.IsPassive;
		}
		public void AddWeaponSetButtons( Int32 weaponSetIndex )
		{
			var equipment = ParentSelector.SelectedObject.GetComponent<Equipment>();
			var weaponSet = equipment.GetWeaponSet( weaponSetIndex );

			SpriteKey first = SpriteKey.Empty;
			SpriteKey second = SpriteKey.Empty;

			Equippable itemOnPrimary = null;
			Equippable itemOnSecondary = null;
			Boolean isBoth = false;
			var firstGlow = UIInventoryBaseGridItem.GlowType.None;
			var secondGlow = UIInventoryBaseGridItem.GlowType.None;

			// A null weapon set leaves both icons empty and both targets null. An empty set shows
			// the unarmed icon on both buttons with no items.
			if( weaponSet != null )
			{
				if( weaponSet.IsEmpty() )
				{
					var unarmed = SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite( DynamicAtlasType.ItemIcons, "unarmed_S" );
					first = unarmed;
					second = unarmed;
				}
				else
				{
					itemOnPrimary = weaponSet.PrimaryWeapon;
					if( itemOnPrimary != null )
					{
						first = itemOnPrimary.GetSpriteIcon();
						// A weapon allowed in both the primary and secondary slots fills both
						// buttons with the same item, icon and glow.
						isBoth = itemOnPrimary.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary;
						firstGlow = UIInventoryBaseGridItem.GetGlowType( itemOnPrimary );
					}

					if( isBoth )
					{
						itemOnSecondary = itemOnPrimary;
						second = first;
						secondGlow = firstGlow;
					}
					else if( weaponSet.SecondaryWeapon != null )
					{
						itemOnSecondary = weaponSet.SecondaryWeapon;
						second = itemOnSecondary.GetSpriteIcon();
						secondGlow = UIInventoryBaseGridItem.GetGlowType( itemOnSecondary );
					}
				}
			}
			var firstButton = AddButton( AbilityBarButtonType.WeaponSet, first, itemOnPrimary, weaponSetIndex, firstGlow );
			// Only the second button shows the set number, as a Roman numeral of the zero-based
			// index plus one, so index 0 reads I.
			firstButton.CountLabel.alpha = 0;
			
			var secondButton = AddButton( AbilityBarButtonType.WeaponSet, second, itemOnSecondary, weaponSetIndex, secondGlow );
			secondButton.CountLabel.text = RomanNumeral.Convert( weaponSetIndex + 1 );
			secondButton.CountLabel.alpha = 1;

			if( isBoth )
			{
				// Dims the m_buttons entry at position 1, which is the second weapon button when
				// this set held no buttons before.
				m_buttons[ 1 ].SetAlpha( 0.35f );
			}
		}
		public void AddCurrentCastButtons()
		{
			var aiController = ComponentUtils.GetComponent<AIController>( ParentSelector.SelectedObject );
			// The retarget button appears only for characters with an AIController.
			if( aiController != null )
			{
				AddButton( AbilityBarButtonType.RetargetAbility );
			}
		}
		public static Boolean GetIsConsumableItem( Item item )
		{
			return item is Consumable;
		}
		public static Boolean GetIsEquipmentAbility( GenericAbility ability )
		{
			// True for non-passive abilities that come from equipment.
			return !ability.GenericAbilityData.IsPassive && ability.EquippableOrigin != null;
		}
		public void AddGrimoireButtons()
		{
			// Collects grimoire equippables from the quickbar plus the equipped
			// grimoire-or-trinket slot item. Sorting by unique ID gives a stable order, and the
			// first entry becomes the radio button.
			var stateListItems = new List<Item>();
			
			var qi = ComponentUtils.GetComponent<QuickbarInventory>( ParentSelector.SelectedObject );
			if( qi != null )
			{
				foreach( var itemRef in qi )
				{
					var item = itemRef as Equippable;
					if( item != null )
					{
						if( item.IsGrimoire )
							stateListItems.Add( item );
					}
				}
			}
			{
				var equipment = ComponentUtils.GetComponent<Equipment>( ParentSelector.SelectedObject );
				// The equipped slot item is added as is, without the IsGrimoire check applied to
				// quickbar items.
				if( equipment != null && equipment.CurrentItems.GrimoireOrTrinket != null )
				{
					stateListItems.Add( equipment.CurrentItems.GrimoireOrTrinket );
				}
			}
			
			stateListItems.Sort( ( a, b ) => a.GetUniqueID().CompareTo( b.GetUniqueID() ) );

			for( Int32 i = 0; i < stateListItems.Count; i++ )
			{
				var button = AddButton( AbilityBarButtonType.Grimoire, stateListItems[i] );
				button.SetIsRadio( i == 0 );
			}
		}
		public static Predicate<GenericAbility> GetIsClassPoolAbilityPredicate( CharacterClassGameData characterClass, Int32 level )
		{
			return ability =>
			{
				// Matches non-passive, non-modal, non-equipment abilities of this class and level
				// that draw on the class power pool.
				return ability.GenericAbilityData.UsageType == CooldownType.ClassPowerPool &&
					   ability.AbilityLevel == level &&
					   ability.AbilityClass == characterClass &&
					  !ability.IsPassiveOrModal &&
					   ability.EquippableOrigin == null;
			};
		}
		public static Predicate<GenericAbility> GetIsClassAccruedResourcePredicate( CharacterClassGameData characterClass, Int32 level )
		{
			return ability =>
			{
				// Same as the class-pool predicate, but for abilities that use the class accrued
				// resource.
				return ability.GenericAbilityData.UsageType == CooldownType.ClassAccruedResource &&
					   ability.AbilityLevel == level &&
					   ability.AbilityClass == characterClass &&
					  !ability.IsPassiveOrModal &&
					   ability.EquippableOrigin == null;
			};
		}
		public static Predicate<GenericAbility> GetIsOtherAbilityPredicate( CharacterStats stats )
		{
			return ability =>
			{
				// Keeps abilities not granted by status effects that use cooldowns, have no class,
				// or belong to a class the character lacks. Passives, modals, equipment abilities
				// and second wind are excluded.
				return ability.StatusEffectGrantingAbility == null &&
					   (ability.IsCooldownUsageType || DataObject.IsNullOrEmpty( ability.AbilityClass ) || !stats.HasClass( ability.AbilityClass )) &&
					  !ability.IsPassiveOrModal &&
					   ability.EquippableOrigin == null &&
					   !IsAthleticsAbility( ability );
			};
		}
		public static Boolean IsAthleticsAbility( GenericAbility ability )
		{
			// Checked by instance identity against the global second-wind ability.
			return ability.IsInstanceOf( GlobalReferencesGameData.Instance.SecondWindAbility );
		}
		public static Boolean IsStolenAbility( GenericAbility ability )
		{
			return ability.StatusEffectGrantingAbility != null;
		}
		public void AddQuickItemButtons( Func<Item, Boolean> condition, AbilityBarButtonType action )
		{
			var qi = ComponentUtils.GetComponent<QuickbarInventory>( ParentSelector.SelectedObject );

			if( qi != null )
			{
				// Quick items are ordered by UiSlot, and null entries are skipped before the
				// condition is called.
				foreach( var item in qi.ItemList.OrderBy( ii => ii.UiSlot ) )
				{
					if( item != null )
					{
						if( condition( item ) )
							AddButton( action, item );
					}
				}
			}
		}
		public void AddAbilityButtons( Predicate<GenericAbility> condition, Boolean removeDuplicates = false, Action<UIAbilityBarButton, Int32, GenericAbility> setup = null, AbilityBarButtonType action = AbilityBarButtonType.CastAbility )
		{
			AddAbilityButtons( condition, null, removeDuplicates, ParentSelector.SelectedObject, setup, action );
		}
		public void AddAbilityButtons( Predicate<GenericAbility> condition, Func<GenericAbility, Int32> sortkey, Boolean removeDuplicates, CharacterStats stats, Action<UIAbilityBarButton, Int32, GenericAbility> setup = null, AbilityBarButtonType action = AbilityBarButtonType.CastAbility )
		{
			// The static buffers are shared by every instance and reset on each call, so they hold
			// data only for the duration of one call.
			s_duplicateBuffer.Clear();
			s_abilitySortBuffer.Clear();
			Int32 setupIndex = 0;
			for( var i = 0; i < stats.AbilityList.Abilities.Count; i++ )
			{
				var ability = stats.AbilityList.Abilities[i];
				// Abilities hidden from the UI or triggered automatically are never shown,
				// whatever the condition says.
				if( ability != null && ability.IsVisibleOnUI && !ability.TriggeredAutomatically && condition( ability ) )
				{
					// With removeDuplicates, a later ability sharing the same GenericAbilityData
					// is skipped. The data is recorded whether or not removeDuplicates is set.
					if( removeDuplicates && s_duplicateBuffer.Contains( ability.GenericAbilityData ) )
						continue;
					s_duplicateBuffer.Add( ability.GenericAbilityData );

					var buttonType = action;

					var button = AddButton( buttonType, ability );
					if( sortkey != null )
					{
						// The key is zero-padded to three digits so that string order matches
						// numeric order for keys 0 to 999. For example, 7 becomes 007 and sorts
						// before 012.
						button.name = IntUtils.ToStringInvariant( sortkey( ability ), "D3" ) + ".ActionBarButton";
						s_abilitySortBuffer.Add( new Tuple<string, UnityEngine.Transform, UIAbilityBarButton>( button.name, button.transform, button ) );
					}
					if( setup != null )
					{
						// setupIndex counts only the buttons actually added, so index 0 is the
						// first ability shown.
						setup( button, setupIndex, ability );
						setupIndex++;
					}
				}
			}
			if( sortkey != null && s_abilitySortBuffer.Count > 0 )
			{
				var sortArray = s_abilitySortBuffer.ToArray();
				// Keys are walked from highest to lowest, and each button is moved to first
				// sibling. This leaves the lowest key at the front, and that last-processed button
				// is the only sorted one marked radio.
				var q = sortArray.OrderByDescending( tuple => tuple.First );
				for( var i = 0; i < q.Count(); i++ )
				{
					var abilityButton = q.ElementAt( i );
					abilityButton.Second.SetAsFirstSibling();
					abilityButton.Third.SetIsRadio( i == q.Count() - 1 );
				}
			}
		}
		public void AddHotkeyButtons()
		{
			var stats = ParentSelector.SelectedObject;
			// Adds the bindings component if it is absent. Each bound GUID that resolves to a
			// GenericAbility becomes a cast button, in the order the key collection yields them.
			var characterHotkeys = ResourceManager.GetOrAddComponent<CharacterHotkeyBindings>( stats.gameObject );
			if( characterHotkeys != null && characterHotkeys.AbilityHotkeys != null )
			{
				foreach( var hotkey in characterHotkeys.AbilityHotkeys.Keys )
				{
					var guid = characterHotkeys.AbilityHotkeys[hotkey];
					var ability = OnyxObject.FindObjectByID( guid ) as GenericAbility;
					
					if( ability != null )
					{
						AddButton( AbilityBarButtonType.CastAbility, ability );
					}
				}
			}
		}
		static private Boolean ShowOnSpellBar( GenericAbility ability )
		{
			return ability != null &&
				ability.IsSpell &&
				!ability.GenericAbilityData.IsAccruedResourceUsageType &&
				!ability.GenericAbilityData.IsPassive &&				
				ability.StatusEffectGrantingAbility == null;
		}
		
		/// <summary>
		/// Scratch storage for AddAbilityButtons, shared by all instances.
		/// </summary>
		static HashSet<GenericAbilityGameData> s_duplicateBuffer = new HashSet<GenericAbilityGameData>();
		static List<Tuple<String, UnityEngine.Transform, UIAbilityBarButton>> s_abilitySortBuffer = new List<Tuple<String, UnityEngine.Transform, UIAbilityBarButton>>();
		private UIAbilityBarButton AddButton( AbilityBarButtonType action )
		{
			return AddButton( action, null, null, -1, UIInventoryBaseGridItem.GlowType.None );
		}
		private UIAbilityBarButton AddButton( AbilityBarButtonType action, Item target )
		{
			return AddButton( action, target, target, -1, UIInventoryBaseGridItem.GetGlowType( target ) );
		}
		private UIAbilityBarButton AddButton( AbilityBarButtonType action, IIcon target )
		{
			return AddButton( action, target, target, -1, UIInventoryBaseGridItem.GlowType.None );
		}
		private UIAbilityBarButton AddButton( AbilityBarButtonType action, Object icon, Object target )
		{
			return AddButton( action, icon, target, -1, UIInventoryBaseGridItem.GlowType.None );
		}
		private UIAbilityBarButton AddButton( AbilityBarButtonType action, IIcon target, UIInventoryBaseGridItem.GlowType bgType )
		{
			return AddButton( action, target, target, -1, bgType );
		}
		private UIAbilityBarButton AddButton( AbilityBarButtonType action, Object icon, Object target, Int32 targetIndex, UIInventoryBaseGridItem.GlowType bgType )
		{
			// Allocation comes from the bar instance, so unlike Clear, this needs
			// UIAbilityBar.Instance to exist.
			var button = AllocateButton( action, target );
			button.Owner = this;
			m_buttons.Add( button );
			button.SetVisuals( icon, bgType );
			button.SetAction( action, target, targetIndex );
			// Alpha is reset to full so a reused button never keeps an earlier dimming, such as
			// the weapon-set 0.35.
			button.SetAlpha( 1.0f );

			return button;
		}
		private UIAbilityBarButton AllocateButton( AbilityBarButtonType action, Object target )
		{
			return UIAbilityBar.Instance.AllocateButton( this, action, target );
		}
		public void RefreshHotkeys()
		{
			foreach( var button in m_buttons )
			{
				button.RefreshHotkey();
			}
		}
		public Int32 GetButtonIndex( UIAbilityBarButton button )
		{
			// Compares by reference against m_buttons and returns -1 when the button is absent.
			for( var i = 0; i < m_buttons.Count; i++ )
			{
				if( button == m_buttons[ i ] )
				{
					return i;
				}
			}

			return -1;
		}
		public UIAbilityBarButton GetButtonByIndex( Int32 index )
		{
			// Returns null for out-of-range indices and for buttons whose GameObject is inactive.
			if( index >= 0 && index < m_buttons.Count && m_buttons[index].gameObject.activeSelf )
			{
				return m_buttons[index];
			}

			return null;
		}
	}
}
