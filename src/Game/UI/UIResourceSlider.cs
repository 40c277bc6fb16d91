/*
 * Lets the player pick how many units of one ship supply type to buy, keeping a slider and an
 * integer box in step and showing the gold cost. Init defaults the amount to whatever fills the
 * ship up; either input then updates Amount, the price label and OnChanged listeners. The unit
 * cost comes from the first matching supply item in the current store and is cached until the next
 * Init. SendToBuyGrid splits the chosen amount off that item into the store's buy grid.
 */
using System;
using Game;
using Onyx;
using TMPro;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
	public class UIResourceSlider :  MonoBehaviour
    {

        public delegate void OnValueChanged(int value);
        public OnValueChanged OnChanged;

        [SerializeField] private ShipSupplyType supplyType;

        [SerializeField] private UIIntegerBox ResourceAmount;
		[SerializeField] private TextMeshPro GoldAmountLabel;

		[SerializeField] private UILinearPuckSlider m_slider;

        public Item Item { get; private set; }
		public OnyxInt Amount { get; private set; }
		/// <summary>
		/// -1 means the unit cost has not been read yet; Init resets it so a new store is priced
		/// again.
		/// </summary>
		private int costCache = -1;
        /// <summary>
        /// Uses the cached unit cost filled by GetSupplyCost. Example: Amount 5 at unit cost 12
        /// gives 60.
        /// </summary>
        public int TotalCost => Amount.Value * costCache;

        private void Awake()
		{
            m_slider.OnChanged += OnSliderChanged;
            ResourceAmount.OnValueChanged.Subscribe(OnNumberSubmit);
            m_slider.Setting = 0;
        }

        private void OnDestroy()
        {
            m_slider.OnChanged -= OnSliderChanged;
            ResourceAmount.OnValueChanged.UnsubscribeSafe(OnNumberSubmit);
        }

        public void Init()
        {
            costCache = -1;
            Item = null;

            var maxAmount = GetMaxSupply(supplyType).Value;
            var currentAmount = GetCurrentSupply(supplyType).Value;

            // Room left on the ship. Example: max 50 and current 30 give maxBuy 20.
            var maxBuy = maxAmount - currentAmount;


            Amount = maxBuy;
            
            // The box allows 0 up to the ship's full maximum, not just maxBuy.
            ResourceAmount.Set(Amount, 0, maxAmount);

            // A full ship has nothing to buy, so both inputs are disabled.
            m_slider.enabled = (maxBuy > 0);
            ResourceAmount.SetEnabled(maxBuy > 0);

            // One slot more than maxBuy so the slider covers 0 to maxBuy inclusive; for maxBuy 20
            // that is 21 settings, starting at 20.
            m_slider.Range = maxBuy + 1;
            m_slider.Setting = maxBuy;

            RefreshLabels();
        }

        public void RefreshLabels()
		{
            // Also fills the item and cost cache on first call through GetSupplyCost.
            GoldAmountLabel.text = GuiStringTable.FormatMoney(OnyxInt.Abs(Amount * GetSupplyCost(supplyType).Value));
            if (OnChanged != null)
            {
                OnChanged(Amount.Value);
            }
        }

        private void OnSliderChanged(UIPuckSlider sender, int newSetting)
        {
            Amount = newSetting;
            // Writes back to the box so both inputs show the same amount.
            ResourceAmount.Value = Amount;
            RefreshLabels();
        }

        private void OnNumberSubmit(UIIntegerBox sender, OnyxInt value)
        {
            // Moves the slider to the typed value.
            m_slider.Setting = value.Value;
            RefreshLabels();
        }

        public OnyxInt GetCurrentSupply(ShipSupplyType shipSupplyType)
        {
            return ShipManager.Instance ? ShipManager.Instance.GetCurrentSupplyCount(shipSupplyType) : 0;
        }
        public OnyxInt GetMaxSupply(ShipSupplyType shipSupplyType)
        {
            return ShipManager.Instance ? ShipManager.Instance.GetActivePlayerShip().ShipData.GetMaxSupply(shipSupplyType) : 0;
        }
        /// <summary>
        /// Matches store items against the supplyType field, not the parameter; the first ship
        /// supply item of that type is kept in Item.
        /// </summary>
        public OnyxInt GetSupplyCost(ShipSupplyType shipSupplyType)
        {
            if(Item == null)
            {
                foreach (var item in UIStoreManager.Instance.Store.GetStoreInventory())
                {
                    if (item.ItemData.IsOfType(ItemType.ShipSupply))
                    {
                        var component = item.ItemData.GetComponent<ShipSupplyItemComponent>();
                        if (component != null && component.SupplyType == supplyType)
                        {
                            Item = item;
                            break;
                        }
                    }
                }
            }


            // The price is read from the store only once; later calls return the cache, and 0
            // while no item or store was found.
            if (Item != null && UIStoreManager.Instance.Store && costCache == -1)
            {
                costCache = Item.GetSingleItemBuyValue(UIStoreManager.Instance.Store).Value;
                return costCache;
            }

            return costCache < 0 ? 0 : costCache;
        }

        public void SendToBuyGrid()
        {
            // Buys only a positive amount, and only when the store page has a buy grid.
            if(Amount > 0 && Item != null && UIStoreManager.Instance != null &&  UIStoreManager.Instance.StorePage.ToBuyGrid != null)
            {
                var newItem = Item.SplitStack(Amount);
                UIStoreManager.Instance.StorePage.ToBuyGrid.AddItem(newItem);
            }
        }
    }
}
