/*
 * Binds one grid slot to the rest food preference of the party member chosen in the parent
 * selector. A selection change copies the member's stored preference into the slot, and a reload
 * writes the slot's item back to the member. Both then re-run the rest window's validation, which
 * greys every slot and finally refreshes the rest button.
 */
using Onyx;
using UnityEngine;
using Game.UI;
using Game.GameData;

namespace Game.UI
{
	public class UIPartyMemberRestFoodPreference : UIParentSelectorGridItemListener<CharacterStats>
	{
		#region UIParentSelectorGridItemListener
		protected override void NotifySelectionChanged( CharacterStats selection )
		{
			PartyMember partyMember = ComponentUtils.GetComponent<PartyMember>( ParentSelector.SelectedObject );
			if( partyMember != null )
			{
				UIInventoryGridDataItem dataItem = ParentGridItem as UIInventoryGridDataItem;
				if( dataItem != null )
				{
					dataItem.ItemData = partyMember.PartyMemberData.RestFoodPreference;
				}
			}

			UIRestManager.Instance.ValidateFoodQuantities();
		}

		protected override void Reload( UIInventoryBaseGridItem gridItem )
		{
			PartyMember partyMember = ComponentUtils.GetComponent<PartyMember>( ParentSelector.SelectedObject );
			if( partyMember != null )
			{
				UIInventoryGridDataItem dataItem = ParentGridItem as UIInventoryGridDataItem;
				if( dataItem != null )
				{
					// The as-cast stores null when the slot holds something other than
					// ConsumableGameData, which clears the preference.
					partyMember.PartyMemberData.RestFoodPreference = dataItem.ItemData as ConsumableGameData;
				}
			}

			UIRestManager.Instance.ValidateFoodQuantities();
		}
		#endregion

		public void UpdateGreyOutState()
		{
			if( ParentSelector == null || ParentGridItem == null )
			{
				return;
			}

			PartyMember partyMember = ComponentUtils.GetComponent<PartyMember>( ParentSelector.SelectedObject );
			// The slot greys when no member is selected, when the slot is empty, or when the
			// pooled supply is used up by members earlier in party order.
			bool greyOut = partyMember == null || ParentGridItem.GetItemData().IsNullOrEmpty() || !UIRestManager.Instance.HasEnoughFoodForPartyMember( ParentGridItem.GetItemData(), partyMember );
			ParentGridItem.ForceFiltered = greyOut;

			m_effectsLabel.color = greyOut ? m_invalidColor : Color.black;
			UIRestManager.Instance.UpdateGreyOutState();
		}

		#region Inspector Variables
		[SerializeField] TMPro.TextMeshPro m_effectsLabel;
		[SerializeField] Color m_invalidColor = Color.red;
		#endregion
	}
}
