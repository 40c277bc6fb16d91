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

		protected override void Show()
		{
			base.Show();
			Page = UIStorePageType.Store;
		}

		protected override bool Hide(bool forced)
		{
			CancelTransaction();
			return base.Hide(forced);
		}
	}
}
