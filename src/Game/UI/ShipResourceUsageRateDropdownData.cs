/*
 * Pairs a supply rate with the supply kind it applies to, and renders the pair as dropdown text
 * through the GUI string table.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    public struct ShipResourceUsageRateDropdownData
    {
        public ShipSupplyRate Setting;
        public AbstractedShipSupplyType SupplyType;

        public ShipResourceUsageRateDropdownData(ShipSupplyRate setting, AbstractedShipSupplyType supplyType)
        {
            Setting = setting;
            SupplyType = supplyType;
        }

        public override string ToString()
        {
            // Only Wages uses the wage wording; Food, Drink and every other kind show the rations
            // wording.
            if (SupplyType == AbstractedShipSupplyType.Wages)
            {
                return GuiStringTable.GetShipWagesRateString(Setting);
            }

            return GuiStringTable.GetShipRationsRateString(Setting);
        }
    }
}
