/*
 * Shows a tooltip for one ship supply kind while hovered, and offers static lookups from a supply
 * kind to an icon name, a glossary entry or tooltip content. The hover handler anchors the tooltip
 * to Anchor, falling back to AnchorText, and gets its content from GetSupplyTooltip.
 * ShipSupplyType matters only for the Supply kind. The icon and glossary lookups throw
 * NotImplementedException for kinds they do not handle.
 */
using System;
using UnityEngine;
using Game.GameData;
using Onyx;
using TMPro;

namespace Game.UI
{
    public class UIShipSupplyTooltipTrigger : OnyxBehavior
    {
        [Tooltip("The supply type to display.")]
        public AbstractedShipSupplyType SupplyType;

        [Tooltip("The supply type to display, if SupplyType is Supply.")]
        public ShipSupplyType ShipSupplyType;

        public UIWidget Anchor;
        public TMP_Text AnchorText;

        /// <summary>
        /// over is true when the tooltip should appear; false hides the shared global tooltip.
        /// </summary>
        private void OnTooltip(bool over)
        {
            if (over)
            {
                IUIWidget owner;
                // This uses Unity's object truth test, so an unassigned Anchor falls back to
                // AnchorText.
                if (Anchor)
                {
                    owner = Anchor;
                }
                else
                {
                    owner = AnchorText;
                }

                UIAbilityTooltip.GlobalShow(owner, GetSupplyTooltip(this.SupplyType, this.ShipSupplyType));
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        /// <summary>
        /// Supply reads the sprite name from the data object for shipSupplyType; the other four
        /// kinds use fixed sprite names.
        /// </summary>
        public static string GetSupplyIcon(AbstractedShipSupplyType supplyType, ShipSupplyType shipSupplyType)
        {
            switch (supplyType)
            {
                case AbstractedShipSupplyType.Supply:
                    {
                        return CustomGameDataLookup.GetShipSupplyDataObject(shipSupplyType).GetSpriteIcon().SpriteName;
                    }
                case AbstractedShipSupplyType.Morale:
                    {
                        return "icon_ship_morale";
                    }
                case AbstractedShipSupplyType.Food:
                    {
                        return "icon_ship_food";
                    }
                case AbstractedShipSupplyType.Drink:
                    {
                        return "icon_ship_water";
                    }
                case AbstractedShipSupplyType.Wages:
                    {
                        return "icon_ship_currency";
                    }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Morale, Food and Drink come from the global ship settings, while Wages uses the general
        /// money glossary entry.
        /// </summary>
        public static IAbilityTooltipContent GetGlossaryEntry(AbstractedShipSupplyType supplyType, ShipSupplyType shipSupplyType)
        {
            switch (supplyType)
            {
                case AbstractedShipSupplyType.Supply:
                {
                    return CustomGameDataLookup.GetShipSupplyDataObject(shipSupplyType);
                }
                case AbstractedShipSupplyType.Morale:
                {
                    return GlobalShipSettingsGameData.Instance.MoraleGlossaryEntry;
                }
                case AbstractedShipSupplyType.Food:
                {
                    return GlobalShipSettingsGameData.Instance.FoodGlossaryEntry;
                }
                case AbstractedShipSupplyType.Drink:
                {
                    return GlobalShipSettingsGameData.Instance.DrinkGlossaryEntry;
                }
                case AbstractedShipSupplyType.Wages:
                {
                    return GlobalReferencesGameData.Instance.MoneyGlossaryEntry;
                }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds new content on each call. For example, Drink yields a consumption breakdown for
        /// Drink's daily resource type, Morale yields a fresh morale tooltip, and Supply falls to
        /// the default branch and gets its supply data object through GetGlossaryEntry.
        /// </summary>
        public static IAbilityTooltipContent GetSupplyTooltip(AbstractedShipSupplyType supplyType, ShipSupplyType shipSupplyType)
        {
            switch (supplyType)
            {
                case AbstractedShipSupplyType.Food:
                case AbstractedShipSupplyType.Drink:
                case AbstractedShipSupplyType.Wages:
                {
                    return new ShipConsumptionRateBreakdown(supplyType.GetDailyResourceType());
                }
                case AbstractedShipSupplyType.Morale:
                {
                    return new ShipMoraleTooltip();
                }
                default:
                    // Covers Supply and any kind not listed above; kinds unknown to
                    // GetGlossaryEntry throw there.
                    return GetGlossaryEntry(supplyType, shipSupplyType);
            }
        }
    }
}
