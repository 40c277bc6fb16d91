/*
 * The store window of one Store (its Vendor sells and buys): pages for the store's goods, the inn,
 * recruits, respec and pets. Items moved to the buy grid or the sell grid make up the pending
 * transaction, settled by accepting and put back by CancelTransaction. The store page shows either
 * the party's inventory or the stash beside the goods (ViewingPage).
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIStoreManager : UISingletonHudWindow<UIStoreManager>
	{
		public UIStoreManager()
		{
			WindowType = Game.GameData.WindowType.Store;
		}

		/// The goods page: the grids of the pending purchase and sale, and which party inventory
		/// shows beside them.
		[Serializable]
		public class StorePageView
		{
			public UIInventoryItemGrid ToBuyGrid;
			public UIInventoryItemGrid ToSellGrid;
			public event Action<PartyInventoryType> OnViewingChanged;

			private PartyInventoryType m_viewing;

			/// The player chose which party inventory shows beside the goods.
			public void ChangePlayerViewing(PartyInventoryType viewing)
			{
				ViewingPage = viewing;
			}

			public PartyInventoryType ViewingPage
			{
				get { return m_viewing; }
				set
				{
					m_viewing = value;
					if (OnViewingChanged != null)
						OnViewingChanged(value);
				}
			}
		}

		public StorePageView StorePage = new StorePageView();
		public UIStoreInnPage InnPage;
		public UIMultiSpriteImageButton AcceptButton;
		public event Action<UIStorePageType> OnPageChanged;

		private UIStorePageType m_page;

		public Store Store { get; private set; }
		public Vendor Vendor { get { return Store ? Store.GetComponent<Vendor>() : null; } }

		public UIStorePageType Page
		{
			get { return m_page; }
			set
			{
				m_page = value;
				if (OnPageChanged != null)
					OnPageChanged(value);
			}
		}

		public override bool CanShow()
		{
			return !GameState.InCombat && base.CanShow();
		}

		/// Opens the window on this store (a vendor's, which a conversation or the vendor's use names).
		public void ShowWindow(Store store)
		{
			Store = store;
			ShowWindow();
		}

		/// Settles the pending transaction: the party pays the store's price for what it buys and is paid the store's price for
		/// what it sells, the bought items go to the party and the sold ones to the store. Refused, leaving both grids as they
		/// are, when the party's money does not cover the difference.
		public bool AcceptTransaction()
		{
			BaseInventory toBuy = StorePage.ToBuyGrid ? StorePage.ToBuyGrid.Inventory : null;
			BaseInventory toSell = StorePage.ToSellGrid ? StorePage.ToSellGrid.Inventory : null;
			if (!Store || !GameState.PlayerCharacter)
				return false;
			OnyxInt cost = 0;
			if (toBuy)
				foreach (Item item in toBuy)
					cost += item.GetBuyValue(Store);
			if (toSell)
				foreach (Item item in toSell)
					cost -= item.GetSellValue(Store);
			if (!GameState.PlayerCharacter.CanAfford(cost))
				return false;
			GameState.PlayerCharacter.Inventory.Money -= cost;
			if (Vendor)
				Vendor.Money += cost;
			ReturnAll(StorePage.ToBuyGrid, GameState.PlayerCharacter.Inventory);
			ReturnAll(StorePage.ToSellGrid, Store.GetStoreInventory());
			return true;
		}

		/// Puts back every item moved to the buy or sell grid.
		public void CancelTransaction()
		{
			ReturnAll(StorePage.ToBuyGrid, Store ? Store.GetStoreInventory() : null);
			ReturnAll(StorePage.ToSellGrid, PartyManager.Instance && GameState.PlayerCharacter ? GameState.PlayerCharacter.GetComponent<BaseInventory>() : null);
		}

		private static void ReturnAll(UIInventoryItemGrid grid, BaseInventory owner)
		{
			if (grid && grid.Inventory && owner)
				grid.LootAll(owner);
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			AcceptButton.onClick += sender => AcceptTransaction();
		}

		protected override void Show()
		{
			base.Show();
			if (Store)
			{
				Store.NotifyOpenedInUI();
				// The pending purchase is a basket that holds what the party could carry; the pending sale a plain inventory.
				if (StorePage.ToBuyGrid && !StorePage.ToBuyGrid.Inventory)
					StorePage.ToBuyGrid.LoadInventory(ResourceManager.AddComponent<StorePendingBuyInventory>(StorePage.ToBuyGrid.gameObject));
				if (StorePage.ToSellGrid && !StorePage.ToSellGrid.Inventory)
					StorePage.ToSellGrid.LoadInventory(ResourceManager.AddComponent<BaseInventory>(StorePage.ToSellGrid.gameObject));
				Inn inn = Store.GetComponent<Inn>();
				if (inn && InnPage)
					InnPage.Set(inn);
			}
			Page = UIStorePageType.Store;
		}

		protected override bool Hide(bool forced)
		{
			CancelTransaction();
			if (Store)
				Store.NotifyClosedInUI();
			return base.Hide(forced);
		}
	}
}
