/*
 * Runs the camp window. On show it refuses with a message box if resting is blocked. Otherwise it
 * pools every active member's inventory, plus the stash for player inventories, into one combined
 * inventory that feeds a food-only grid. Preference slots call ValidateFoodQuantities, which
 * regreys each slot, and each slot then calls UpdateGreyOutState, so Rest is enabled only when
 * resting is allowed and someone can eat. Rations are shared in party order, and hiding clears the
 * pooled sources.
 */
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIRestManager : UISingletonHudWindow<UIRestManager>
	{
		#region UnityMessages
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Handlers are attached once per instance here and never removed in this class.
			SortHeaders.OnSortMethodChanged += OnItemSortMethodChanged;
			RestButton.onClick += OnRestClicked;
			WaitButton.onClick += OnWaitClicked;
			CraftingButton.onClick += OnCraftingClicked;
		}

	    private void OnItemSortMethodChanged( string key, bool ascending )
		{
			if( key == "Name" )
			{
				if( ascending )
				{
					ItemGrid.SortComparison = BaseInventory.CompareItemsByName;
				}
				else
				{
					ItemGrid.SortComparison = BaseInventory.ReverseComparison( BaseInventory.CompareItemsByName );
				}
			}
			else if( key == "Value" )
			{
				if( ascending )
				{
					ItemGrid.SortComparison = BaseInventory.CompareItemsBySellValue;
				}
				else
				{
					ItemGrid.SortComparison = BaseInventory.ReverseComparison( BaseInventory.CompareItemsBySellValue );
				}
			}
			else
			{
				// Only the "Name" and "Value" header keys are handled; any other key throws.
				throw new System.NotSupportedException();
			}

			// The grid must reload for the new comparison to reorder the items.
			ItemGrid.Reload();
		}

		public override void HandleInput()
		{
			base.HandleInput();

			// Pressing a rest key while the window is open closes it.
			if( GameInput.GetControlDown( MappedControl.REST, true ) || GameInput.GetControlDown( MappedControl.REST_OR_WAIT, true ) )
			{
				HideWindow( false );
			}
		}

        public override bool CanShow()
        {
            return !UIScriptedInteractionManager.Instance.IsVisible && GameUtilities.InstanceExists && base.CanShow();
        }

        protected override void Show()
		{
			CannotCampReason whyCannotRest = Resting.WhyCannotRest();
			// A nonzero reason means camping is blocked, so the window closes before base.Show and
			// no inventories are loaded.
			if (whyCannotRest != 0)
			{
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(356), Resting.GetCannotCampReasonString(whyCannotRest));
				HideWindow(false);
				return;
			}

            base.Show();

			// The combined inventory is created and bound to the grid on the first show only;
			// later shows reuse it and just refill it.
			if( m_tempFoodInventory == null )
			{
				m_tempFoodInventory = ResourceManager.GetOrAddComponent<CombinedInventory>( this.gameObject );
				ItemGrid.InclusionFilter = item => Item.IsRestableFood( item );
				ItemGrid.LoadInventory( m_tempFoodInventory );
			}

			LoadFoodInventory();
			UpdateGreyOutState();
		}

		protected override bool Hide( bool forced )
		{
			// Drops the pooled sources so the next show rebuilds them from the current party.
			// Hiding is never refused.
			if( m_tempFoodInventory )
			{
				m_tempFoodInventory.ClearInventories();
			}

			return true;
		}
		#endregion

		#region Event Handlers
		private void OnRestClicked( GameObject sender )
		{
			if( Resting.CanRest() )
			{
				Resting.Camp();
			}
		}

		private void OnWaitClicked( GameObject sender )
		{
			UIWaitManager.Instance.ShowWindow();
		}

		private void OnCraftingClicked( GameObject sender )
		{
			UIGlobalInventory.Instance.CancelDrag();

			UIWindowManager.Instance.SuspendFor( UICraftingManager.Instance );
			UICraftingManager.Instance.ShowWindow();
		}
		#endregion

		#region Member Functions
		public void UpdateGreyOutState()
		{
			if( !AnyCharacterWillEat() || !Resting.CanRest() )
			{
				RestButton.SetEnabled( false );
			}
			else
			{
				RestButton.SetEnabled( true );
			}
		}

		public bool AnyCharacterWillEat()
		{
			// Returns true at the first active member whose nonempty preference is still covered
			// after earlier members take their share.
			foreach( PartyMember partyMember in PartyManager.Instance.GetActivePrimaryPartyMembers() )
			{
				if( !partyMember.PartyMemberData.RestFoodPreference.IsNullOrEmpty() && HasEnoughFoodForPartyMember( partyMember.PartyMemberData.RestFoodPreference, partyMember ) )
				{
					return true;
				}
			}

			return false;
		}

		public void ValidateFoodQuantities()
		{
			var foodPreferences = GetComponentsInChildren<UIPartyMemberRestFoodPreference>();
			foreach( var fp in foodPreferences )
			{
				fp.UpdateGreyOutState();
			}
		}

		/// <summary>
		/// Each active member earlier in the list who prefers the same item takes one from the
		/// party count. For example, with 2 rations and members A, B and C all preferring it, B
		/// sees 1 left and gets true, while C sees 0 and gets false. A member missing from the list
		/// gets index -1, so the loop is skipped and the result is just count &gt; 0.
		/// </summary>
		public bool HasEnoughFoodForPartyMember( ItemGameData item, PartyMember partyMember )
		{
			OnyxInt count = PartyManager.Instance.GetPartyItemCount( item );
			List<PartyMember> partyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
			int index = partyMembers.IndexOf( partyMember );
			for( int i = 0; i < index && count > 0; i++ )
			{
				if( partyMembers[i].PartyMemberData.RestFoodPreference == item )
				{
					count--;
				}
			}
			return count > 0;
		}

		private void LoadFoodInventory()
		{
			// Rebuilt from scratch on every show, so party changes between shows are picked up.
			m_tempFoodInventory.ClearInventories();

			List<PartyMember> partyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
			for( int i = 0; i < partyMembers.Count; i++ )
			{
				PartyMember member = partyMembers[i];
				if( member != null )
				{
					Inventory memberInv = member.Inventory;
					if( memberInv != null )
					{
						m_tempFoodInventory.AddInventory( memberInv );
					}

					PlayerInventory playerInv = memberInv as PlayerInventory;
					if( playerInv != null )
					{
						m_tempFoodInventory.AddInventory( playerInv.StashInventory );
					}
				}
			}
		}
		#endregion

		#region Inspector Variables
		public UIMultiSpriteImageButton RestButton;
		public UIMultiSpriteImageButton WaitButton;
		public UIMultiSpriteImageButton CraftingButton;

		public UIInventoryItemGrid ItemGrid;
		public UIColumnSortGroup SortHeaders;
		#endregion

		#region Member Variables
		private CombinedInventory m_tempFoodInventory;
		#endregion
	}
}
