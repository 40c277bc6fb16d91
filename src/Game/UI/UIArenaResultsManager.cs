/*
 * Shows the loot from an arena fight and lets the player share it between party members and the
 * stash. Show rolls the arena's reward loot list into a generated inventory and merges it with
 * friendly container inventories into one combined inventory that ItemGrid displays. PartyGrid
 * shows either the stash holding area or the chosen character's inventory, driven by Selector,
 * party selection and SelectedObject. Hide moves anything left in the holding area into the real
 * stash, then broadcasts OnArenaResultsClosed.
 */
#region Imports

using UnityEngine;
using System;
using System.Collections.Generic;

using Onyx;
using Game;
using Game.GameData;

#endregion

namespace Game.UI
{
    [ScriptEventType(ScriptEvent.ScriptEvents.OnArenaResultsClosed)]
	public class UIArenaResultsManager : UISingletonHudWindow<UIArenaResultsManager>, ISelectAnObjectMutable<CharacterStats>
	{
		#region Editor
		[Tooltip("The label that lists the different injuries, supply usage, etc during the fight.")]
		public TMPro.TextMeshPro ResultSummary;

		[Tooltip("The panel that scrolls for the result summary")]
		public UIDraggablePanel ResultSummaryPanel;

		[Tooltip("Party selector for loot management")]
		public UILootPartySelector Selector;

		[Tooltip("Item grid for loot dropped from the encounter")]
		public UIInventoryItemGrid ItemGrid;

		[Tooltip("Item grid for party inventory and the stash")]
		public UIInventoryItemGrid PartyGrid;

		[SerializeField] private GameObject m_portraitParent;

		[Tooltip("Button that takes all and closes this screen.")]
		public UIMultiSpriteImageButton TakeAllAndContinueButton;

		[Tooltip("Button that closes the screen.")]
		public UIMultiSpriteImageButton ContinueButton;
		#endregion

		#region Variables
		private BaseInventory m_toStashInventory;
		private CombinedInventory m_combinedLootInventory;
		private BaseInventory m_generatedLootInventory;
		private BaseInventory m_selectedStorageInventory;
		#endregion

		#region Public Properties

		private bool m_isStashSelected;
		public bool IsStashSelected
		{
			get { return m_isStashSelected; }
			// Setting true selects the stash side and clears SelectedObject, which hides the
			// portraits; SelectStash pairs this with loading the holding inventory.
			set
			{
				m_isStashSelected = value;
				if (value)
				{
					SelectedObject = null;
				}
			}
		}

		private CharacterStats m_selectedObject;
		public CharacterStats SelectedObject
		{
			get { return m_selectedObject; }
			// A secondary party member is swapped for its summoner, or for the player character
			// when no summoner is found; for example, selecting a summoned creature loads its
			// summoner's inventory into PartyGrid while SelectedObject still holds the creature.
			set
			{
				if (value != null)
				{					
					//If the user wants to store things on this creatures inventory instead,
					//fine.
					PartyMember storage = value.GetComponent<PartyMember>();
					if (storage != null && storage.IsSecondaryPartyMember())
					{
						//If we are a temp party member, the player gets the items.
						GameObject summoner = SummonedCharacter.FindSummoner(storage.gameObject);
						if (summoner != null)
						{
							storage = summoner.GetComponent<PartyMember>();
						}
						else
						{
							storage = GameState.PlayerCharacter.GetComponent<PartyMember>();
						}						
					}

					m_isStashSelected = false;
					m_portraitParent.gameObject.SetActive(true);					
					m_selectedStorageInventory = storage.Inventory;
					PartyGrid.LoadInventory(m_selectedStorageInventory);
				}
				else
				{
					Selector.UpdateSelection();
					m_portraitParent.gameObject.SetActive(false);
				}

				m_selectedObject = value;
				OnSelectedObjectChanged.Trigger();
			}
		}

		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
		public OnyxEvent OnSelectedObjectChanged
		{
			get { return m_onSelectedObjectChanged; }
		}
		#endregion

		#region Interface Overrides (OnyxBehavior)
		/// <summary>
		/// These inventories are created once per window: the stash holding area, the reward loot,
		/// and the combined view that ItemGrid stays bound to.
		/// </summary>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			m_toStashInventory = ResourceManager.AddComponent<BaseInventory>(this.gameObject);
			m_toStashInventory.OverrideRedirectToPlayer = true;

			m_generatedLootInventory = ResourceManager.AddComponent<BaseInventory>(this.gameObject);

			m_combinedLootInventory = ResourceManager.AddComponent<CombinedInventory>(this.gameObject);
			ItemGrid.LoadInventory(m_combinedLootInventory);

			// Paired with the Unsubscribe in OnyxDestroy so the party event keeps no reference to
			// a destroyed window.
			PartyManager.OnAnySelectionChanged.Subscribe(OnSelectionChanged);
		}

		protected override void OnyxDestroy()
		{
			PartyManager.OnAnySelectionChanged.Unsubscribe(OnSelectionChanged);

			base.OnyxDestroy();
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();

			TakeAllAndContinueButton.onClick += OnTakeAllAndContinue;
			ContinueButton.onClick += OnContinue;

			Selector.OnSelectStash.Subscribe(OnSelectStash);
			UIEventListener.Get(Selector.StashButton).onDoubleClick += OnDoubleClickStash;
		}

		private void OnSelectStash()
		{
			SelectStash();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			//Don't handle hotkey presses when we are hidden.
			if (!WindowActive())
			{
				return;
			}

			// The take-all hotkey acts on release and sends loot to the same target as the Take
			// All button.
			if (GameInput.GetControlUp(MappedControl.TAKE_ALL, true))
			{
				OnTakeAll(null);
			}
		}

		private void OnSelectionChanged()
		{
			if (WindowActive())
			{
				// The window follows party selection only while it is open; a selection without
				// CharacterStats gives null, which hides the portraits.
				SelectedObject = ComponentUtils.GetComponent<CharacterStats>(UIAbilityBar.GetSelectedForBars());
			}
		}
		#endregion

		#region Public Methods

		public void SelectStash()
		{
			IsStashSelected = true;
			PartyGrid.LoadInventory(m_toStashInventory);
			Selector.UpdateSelection();
		}

		private void OnDoubleClickStash(GameObject sender)
		{
			TakeAll(GameState.PlayerCharacter.Inventory.StashInventory);
		}

		private void OnContinue(GameObject sender)
		{
			HideWindow();
		}
		private void OnTakeAllAndContinue(GameObject sender)
		{
			OnTakeAll(sender);
			HideWindow();
		}

		private void OnTakeAll(GameObject sender)
		{
			if (IsStashSelected)
			{
				// With the stash side selected, loot goes directly to the player's stash inventory
				// rather than the holding area.
				TakeAll(GameState.PlayerCharacter.Inventory.StashInventory);
			}
			else if (SelectedObject != null)
			{
				TakeAll(m_selectedStorageInventory);
			}
		}

		/// <summary>
		/// Takes all items loaded into the item grid
		/// </summary>
		/// <param name="target">The inventory that receives the items</param>
		public void TakeAll(BaseInventory target)
		{
			// ItemGrid is bound to the combined inventory, so the items come from the reward loot
			// and the friendly container inventories merged in Show.
			ItemGrid.LootAll(target);
		}
		#endregion

		#region Inherited Overrides (UIHudWindow)
		protected override bool Hide(bool forced)
		{
			UIGlobalInventory.Instance.HideMessage();

			//Any items left over go into the stash.
			foreach (Item item in m_toStashInventory)
			{
				// A remainder is whatever the stash would not accept; it is logged and destroyed
				// before the holding area is cleared.
				Item remainder = GameState.PlayerCharacter.Inventory.StashInventory.AddItem(item);
				if (remainder != null)
				{
					Debug.LogError("Loot failed to put an item into the stash.");
					remainder.Destroy();
					remainder = null;
				}
			}

			m_toStashInventory.ClearInventory(false);

			// This is broadcast on every close, including the immediate close in Show when there
			// is no loot.
			ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnArenaResultsClosed);

			return base.Hide(forced);
		}

		protected override void Show()
		{
			//Hide the global inventory window if it is open.
			UIGlobalInventory.Instance.HideMessage();

			//Setup the inventory.
			m_combinedLootInventory.ClearInventories();
			// Both loot inventories are reset on every Show, so items from an earlier fight never
			// carry over.
			m_generatedLootInventory.ClearInventory();

			WorldMapEncounterGameData encounter = RandomEncounterManager.Instance.ActiveEncounter;

			// Reward items need an active encounter with an ArenaEncounterComponent and a
			// non-empty reward loot list; otherwise only container loot is shown.
			if (!DataObject.IsNullOrEmpty(encounter))
			{
				//Check for arena component
				ArenaEncounterComponent arena = encounter.GetComponent(typeof(ArenaEncounterComponent)) as ArenaEncounterComponent;

				if (arena != null)
				{
					//Get the appropriate loot list
					LootListGameData lootList = arena.RewardLootList;
					if (!DataObject.IsNullOrEmpty(lootList))
					{
						int seed = GameDataUtility.GetGenericRandomSeed(encounter);

						List<Item> lootItems = lootList.Evaluate(new List<Item>(), seed);

						foreach (Item item in lootItems)
						{
							//reusing original items
							item.Original = true;

							//Add the item
							m_generatedLootInventory.AddItem(item);
						}

						//Add to the combined loot inventory
						m_combinedLootInventory.AddInventory(m_generatedLootInventory);
					}
				}
			}

			//Combine all the inventory from the containers into the item grid.
			foreach (Container container in Container.AllContainers)
			{
				if (TeamManager.Instance.GetRelationshipToPlayer(container.OwnerTeam) == Game.GameData.Relationship.Friendly)
				{
					Loot lootTable = container.GetComponent<Loot>();
					// Populating first means the inventory merged next already holds its rolled
					// items.
					if (lootTable != null)
					{
						//Make sure this loot table is populated now.
						lootTable.PopulateInventory();
					}

					Inventory creatureInventory = container.GetComponent<Inventory>();
					if (creatureInventory != null)
					{
						m_combinedLootInventory.AddInventory(creatureInventory);
					}
				}
			}

            // With nothing to share, the window closes right after opening; Hide still runs its
            // transfer and broadcast.
            if (m_combinedLootInventory.IsEmpty())
            {
                HideWindow();
                return;
            }

			SelectStash();

			ResultSummary.text = "[TEMP] What should be here?";
		}
		#endregion
	}
}
