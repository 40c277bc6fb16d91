/*
 * Shows the price of the parent slot's item as formatted money, refreshed on every slot reload.
 * Inventory items are priced at the current store as a single-item buy or sell value, chosen by
 * Mode. Other slot types fall back to the value on their item data.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryGridItemCost : UIInventoryGridItemDependentBehavior
	{
		public enum BuySellMode
		{
			Buy,
			Sell
		}

		public TextMeshPro Label;

		public BuySellMode Mode;

		private OnyxInt Cost
		{
			get
			{
				UIInventoryGridItem inventoryItem = ParentGridItem as UIInventoryGridItem;
				// An empty slot costs 0 before any item lookup.
				if (ParentGridItem.IsEmpty)
				{
					return 0;
				}
				if (inventoryItem != null)
				{
					if (Mode == BuySellMode.Buy)
					{
						return inventoryItem.Item.GetSingleItemBuyValue(UISingletonHudWindow<UIStoreManager>.Instance.Store);
					}
					if (Mode == BuySellMode.Sell)
					{
						return inventoryItem.Item.GetSingleItemSellValue(UISingletonHudWindow<UIStoreManager>.Instance.Store);
					}
					throw new System.NotImplementedException();
				}
				return ParentGridItem.GetItemData().GetValue();
			}
		}

		protected override void OnyxAwake()
		{
			if (Label == null)
			{
				// The label is resolved before base awake, because base awake runs FindParent and
				// then Reload, which writes Label.text.
				Label = GetComponent<TextMeshPro>();
			}
			base.OnyxAwake();
		}

		protected override void Reload(UIInventoryBaseGridItem item)
		{
			if (item != null && !item.IsEmpty)
			{
				Label.text = GuiStringTable.FormatMoney(Cost);
			}
			else
			{
				Label.text = string.Empty;
			}
		}
	}
}
