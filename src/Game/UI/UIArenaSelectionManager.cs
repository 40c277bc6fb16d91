/*
 * Lets the player browse arena trials, read their details, start one, and sacrifice artifacts from
 * the stash. Choosing an encounter fills the header and description, picks a cover sprite by the
 * trial's category, and enables the accept button. ItemGrid shows stash artifacts; an item dropped
 * on the sacrifice grid lands in a private inventory whose OnAdded event fires the sacrifice data
 * event, a sound and a pooled effect, reloads the lists and destroys the item. Accepting fires the
 * selected encounter through the world map and closes the window.
 */
#region Imports

using System;

using UnityEngine;

using Onyx;
using Game;
using Game.GameData;

#endregion
namespace Game.UI
{
	public class UIArenaSelectionManager : UISingletonHudWindow<UIArenaSelectionManager>
	{
		#region Editor
		public UITreeList TrialsList;
		public TMPro.TextMeshPro DetailsHeaderLabel;
		public TMPro.TextMeshPro DetailsDescriptionLabel;

		[Tooltip("The panel that scrolls for the result summary")]
		public UIDraggablePanel ResultSummaryPanel;

		[Tooltip("The panel that scrolls for the challenge list")]
		public UIDraggablePanel ChallengesListPanel;
		
		[Tooltip("Button that takes all and closes this screen.")]
		public UIMultiSpriteImageButton AcceptChallengeButton;

		[Tooltip("Button that closes the screen.")]
		public UIMultiSpriteImageButton CancelButton;

		[Tooltip("Item grid for all the artifacts in the party's inventory")]
		public UIInventoryItemGrid ItemGrid;

		[Tooltip("Item that would be sacrificed")]
		public UIInventoryItemGrid SacrificeItem;

		[Tooltip("The root to spawn the vfx")]
		public GameObject VfxRoot;

		[Tooltip("Visual effect that is played when artifact is sacrificed")]
		public GameObject SacrificeHighlightVfxPrefab;

		[Tooltip("Visual effect that is played when artifact is sacrificed")]
		public GameObject SacrificeVfxPrefab;

		[Tooltip("Visual effect that is played when artifact is highlighted")]
		public UISprite CoverSprite;
		public string NormalSpriteName;
		public string SlayerSpriteName;
		public string SeekerSpriteName;
		public string SurvivorSpriteName;
		#endregion

		#region Variables
		/// <summary>
		/// Category IDs compared in SetSelectedItem to choose the cover sprite; any other category
		/// falls back to NormalSpriteName.
		/// </summary>
		private static readonly Guid seekerGuid = new Guid("8258cef0-e942-4834-a900-86c1e4b88417");
		private static readonly Guid slayerGuid = new Guid("769ff74a-15a8-4155-9cb3-edec2b528e03");
		private static readonly Guid survivorGuid = new Guid("1552723d-7c55-4c47-88b2-b704cace37e6");

		private ITreeListContent arenaCategoryPage;
		/// <summary>
		/// Set only by SetSelectedItem and cleared by Show; the accept button is enabled only while
		/// it is non-null.
		/// </summary>
		private WorldMapEncounterGameData selectedItem;
		private GameObjectPool sacrificeVfxPool;
		private BaseInventory sacrificeInventory;
		#endregion

		#region UISingletonHudWindow Overrides
		protected override void OnyxStart()
		{
			base.OnyxStart();

			arenaCategoryPage = new ArenaTreeListCategoryPage();
			ItemGrid.InclusionFilter = ItemFilter;
			ItemGrid.SortComparison = BaseInventory.ReverseComparison(BaseInventory.CompareItemsByName);

            RefreshArtifacts();

			// A private inventory on this object, initially empty; each item added to it is
			// consumed by OnSacrifice.
			sacrificeInventory = ResourceManager.AddComponent<BaseInventory>(gameObject);

			sacrificeVfxPool = new GameObjectPool();
			// Sacrifice effects are allocated from and returned to this pool under VfxRoot, so
			// each sacrifice reuses an instance.
			sacrificeVfxPool.Initialize(3, VfxRoot.transform, SacrificeVfxPrefab);

			SacrificeItem.LoadInventory(sacrificeInventory);
			SacrificeItem.Inventory.OnAdded.Subscribe(OnSacrifice);


			TrialsList.OnSelectedItemChanged += OnSelectedItemChanged;
			AcceptChallengeButton.onClick += OnAcceptChallenge;
			CancelButton.onClick += OnCancel;

			// Without the global inventory, dragging never toggles the drop highlight.
			if(SingletonBehavior<UIGlobalInventory>.Instance)
			{
				SingletonBehavior<UIGlobalInventory>.Instance.OnDraggingChanged += OnItemDragChange;
			}
		}

		protected override void OnyxDestroy()
		{
			// Each reference is checked because it may already be destroyed or unassigned at
			// teardown.
			if(TrialsList != null)
			{
				TrialsList.OnSelectedItemChanged -= OnSelectedItemChanged;
			}

			if(AcceptChallengeButton != null)
			{
				AcceptChallengeButton.onClick -= OnAcceptChallenge;
			}

			if(CancelButton != null)
			{
				CancelButton.onClick -= OnCancel;
			}

			if(SacrificeItem != null && SacrificeItem.Inventory != null)
			{
				SacrificeItem.Inventory.OnAdded.Unsubscribe(OnSacrifice);
			}

			if(SingletonBehavior<UIGlobalInventory>.Instance)
			{
				SingletonBehavior<UIGlobalInventory>.Instance.OnDraggingChanged -= OnItemDragChange;
			}

			base.OnyxDestroy();
		}
		#endregion

		#region Public methods
		public void RefreshTrials()
		{
			if(TrialsList != null)
			{
				// If the list still has a selected item after loading, its details are reapplied.
				TrialsList.Load(arenaCategoryPage);
				if(TrialsList.SelectedItem != null)
				{
					SetSelectedItem(TrialsList.SelectedItem.Data);
				}
			}
		}

		public void RefreshArtifacts()
		{
			if (ItemGrid != null && GameState.PlayerCharacter != null)
			{
				ItemGrid.LoadInventory(GameState.PlayerCharacter.Inventory.StashInventory);
			}
		}

		bool ItemFilter(Item item)
		{
			return item.ItemData.FilterType == Game.GameData.ItemFilter.Artifact;
		}

		void OnSelectedItemChanged(UITreeList sender, UITreeListItem selected)
		{
			// Deselection passes null, which SetSelectedItem ignores, so the details stay as they
			// were.
			SetSelectedItem(selected ? selected.Data : null);
		}

		public void SetSelectedItem(ITreeListContent item)
		{
			// Only encounters with an arena component change the selection; category rows and
			// other content leave the details and selectedItem unchanged.
			if (item is WorldMapEncounterGameData)
			{
				WorldMapEncounterGameData encounter = item as WorldMapEncounterGameData;
				ArenaEncounterComponent arenaComponent = encounter.GetComponent<ArenaEncounterComponent>();
				if (arenaComponent != null)
				{
					if(arenaComponent.Category.ID.Equals(seekerGuid))
					{
						CoverSprite.spriteName = SeekerSpriteName;
					}
					else if (arenaComponent.Category.ID.Equals(slayerGuid))
					{
						CoverSprite.spriteName = SlayerSpriteName;
					}
					else if (arenaComponent.Category.ID.Equals(survivorGuid)) 
					{
						CoverSprite.spriteName = SurvivorSpriteName;
					}
					else 
					{
						CoverSprite.spriteName = NormalSpriteName;
					}

					DetailsHeaderLabel.text = arenaComponent.GetDisplayName();
					DetailsDescriptionLabel.text = arenaComponent.GetDescription();
					selectedItem = encounter;

					AcceptChallengeButton.SetEnabled(selectedItem != null);
				}
			}
		}
		#endregion
		
		#region UISingletonHudWindow Overrides
		protected override void Show()
		{
			// Each showing starts with no trial chosen and an empty details panel, so accept stays
			// disabled until the player picks one.
			DetailsHeaderLabel.text = string.Empty;
			DetailsDescriptionLabel.text = string.Empty;
			selectedItem = null;
			TrialsList.SelectItem(null);
			Reload();

			sacrificeInventory.ClearInventory();

			// The drop highlight starts hidden; OnItemDragChange shows it only while an item is
			// being dragged.
			SacrificeHighlightVfxPrefab.SetActive(false);
		}
		#endregion
		
		#region Button Listeners
		protected void Reload()
		{
			RefreshTrials();
			RefreshArtifacts();

			AcceptChallengeButton.SetEnabled(selectedItem != null);
		}

		void OnCancel(GameObject go)
		{
			HideWindow();
		}

		void OnAcceptChallenge(GameObject go)
		{
			if (selectedItem != null)
			{
				// With no trial chosen, the window just closes without firing an encounter.
				WorldMapGlobal.Instance.FireEncounter(selectedItem);
			}


			//Remove/Hide this window
			HideWindow();
		}
		#endregion
		
		#region Drag and Drop delegates
		void OnItemDragChange(bool dragging)
		{
			if (SacrificeHighlightVfxPrefab != null)
			{
				SacrificeHighlightVfxPrefab.SetActive(dragging);
			}
		}

		void OnSacrifice(BaseInventory sender, Item item)
		{
			// The item's sacrifice data event runs first, while the item still exists.
			GameDataUtility.CallDataEvent(item, DataScriptEvent.OnItemSacrificed, null);
			if(UIAudioManager.Instance!=null)UIAudioManager.Instance.Play(UIAudioEventType.SacrificeArtifactPoolOfMemories);

			// Each effect is reset to its local origin at unit scale and returns itself to the
			// pool through OnVfxComplete.
			var vfx = ComponentUtils.GetComponent<ReusableVFXHandler>(sacrificeVfxPool.AllocateObject() as GameObject);
			if (vfx != null)
			{
				vfx.transform.localPosition = Vector3.zero;
				vfx.transform.localScale = Vector3.one;

				vfx.OnComplete += OnVfxComplete;
			}

			// Reload refreshes the trial list and the artifact grid before the sacrificed item is
			// destroyed.
			Reload();
			sacrificeInventory.DestroyItem(item);
		}

		void OnVfxComplete(GameObject vfx)
		{
			ReusableVFXHandler vfxController = ComponentUtils.GetComponent<ReusableVFXHandler>(vfx);
			if(vfxController)
			{
				// Unsubscribing before the handler goes back to the pool keeps a reused handler
				// from calling this more than once.
				vfxController.OnComplete -= OnVfxComplete;
			}

			sacrificeVfxPool.Free(vfx);
		}
		#endregion
	}
}
