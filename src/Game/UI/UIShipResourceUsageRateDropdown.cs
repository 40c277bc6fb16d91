/*
 * Dropdown that lets the player pick a ship supply rate for one daily resource. On awake it picks
 * the ration or wage option list by SupplyType and hooks the menu's change event. On every enable
 * it reads the current rate from ShipCrewManager and selects the matching entry. When the player
 * changes the choice, the new rate is written back to ShipCrewManager through the setter for that
 * resource.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIShipResourceUsageRateDropdown : OnyxBehavior
    {
        [Tooltip("The daily-usage resource type to associate this dropdown with")]
        public DailyResourceType SupplyType;

        /// <summary>
        /// Shared by Food and Drink; GetCurrentSetting indexes it by (int)rate, so the entry at
        /// position n must hold the rate whose numeric value is n.
        /// </summary>
        private static object[] s_RationSettingList = new object[]
        {
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.None, AbstractedShipSupplyType.Food),
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.Half, AbstractedShipSupplyType.Food),
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.Normal, AbstractedShipSupplyType.Food),
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.Double, AbstractedShipSupplyType.Food)
        };

        /// <summary>
        /// Wage counterpart of the ration list, kept in the same order for the same (int)rate
        /// lookup.
        /// </summary>
        private static object[] s_WageSettingList = new object[]
        {
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.None, AbstractedShipSupplyType.Wages),
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.Half, AbstractedShipSupplyType.Wages),
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.Normal, AbstractedShipSupplyType.Wages),
            new ShipResourceUsageRateDropdownData(ShipSupplyRate.Double, AbstractedShipSupplyType.Wages),
        };

        private UIDropdownMenu m_Dropdown;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_Dropdown = GetComponent<UIDropdownMenu>();

            m_Dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;

            // A Repair dropdown gets no option list here, and GetCurrentSetting later returns null
            // for it.
            if (SupplyType == DailyResourceType.Food || SupplyType == DailyResourceType.Drink)
            {
                m_Dropdown.Options = s_RationSettingList;
            }
            else if (SupplyType == DailyResourceType.Wages)
            {
                m_Dropdown.Options = s_WageSettingList;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // Stays Normal for a type with no crew-manager rate, such as Repair.
            ShipSupplyRate shipSupplyRate = ShipSupplyRate.Normal;
            switch (SupplyType)
            {
                case DailyResourceType.Food:
                    shipSupplyRate = SingletonBehavior<ShipCrewManager>.Instance.FoodRate;
                    break;
                case DailyResourceType.Drink:
                    shipSupplyRate = SingletonBehavior<ShipCrewManager>.Instance.DrinkRate;
                    break;
                case DailyResourceType.Wages:
                    shipSupplyRate = SingletonBehavior<ShipCrewManager>.Instance.WageRate;
                    break;
            }

            // Runs on each enable, so the menu reflects a rate changed elsewhere while this
            // dropdown was hidden.
            m_Dropdown.SelectedItem = GetCurrentSetting(shipSupplyRate);
        }

        private void OnDropdownOptionChanged(object selection)
        {
            // Options hold ShipResourceUsageRateDropdownData, so the selection is unboxed to read
            // its rate; the supply kind stored in it is ignored and SupplyType decides which rate
            // is set.
            ShipSupplyRate shipSupplyRate = ((ShipResourceUsageRateDropdownData)selection).Setting;
            switch (SupplyType)
            {
                case DailyResourceType.Food:
                    SingletonBehavior<ShipCrewManager>.Instance.SetFoodRate(shipSupplyRate);
                    break;
                case DailyResourceType.Drink:
                    SingletonBehavior<ShipCrewManager>.Instance.SetDrinkRate(shipSupplyRate);
                    break;
                case DailyResourceType.Wages:
                    SingletonBehavior<ShipCrewManager>.Instance.SetWageRate(shipSupplyRate);
                    break;
            }
        }

        private object GetCurrentSetting(ShipSupplyRate rate)
        {
            object item = null;
            if (SupplyType == DailyResourceType.Food || SupplyType == DailyResourceType.Drink)
            {
                item = s_RationSettingList[(int)rate];
            }
            else if (SupplyType == DailyResourceType.Wages)
            {
                item = s_WageSettingList[(int)rate];
            }

            return item;
        }
    }
}
