/*
 * Creates ItemMod instances from mod data and computes a mod's value from its base cost and the
 * global cost multipliers.
 */
using Onyx; 
using UnityEngine;
using Game.GameData;

namespace Game
{
    public static class ItemModManager
    {
        public static ItemMod Allocate(ItemModGameData itemGameData)
        {
            // Null data is logged and yields null instead of an instance.
            if (itemGameData == null)
            {
                Debug.LogError("Attempting to allocate an ItemModInstance with a null game data object.");
                return null;
            }

            ItemMod itemMod = new ItemMod();
            itemMod.ItemModData = itemGameData;

            return itemMod;
        }

        public static int GetModValue(ItemMod itemMod, bool twoHandedItem)
        {
            // Example: Cost 100, ItemModCostMultiplier 1.5 and TwoHandedCostMultiplier 2 give 300
            // for a two-handed item and 150 otherwise; the cast truncates toward zero, so 100.9
            // becomes 100.
            int cost = (int)(itemMod.ItemModData.Cost * GlobalGameSettingsGameData.Instance.ItemModCostMultiplier * (twoHandedItem ? GlobalGameSettingsGameData.Instance.TwoHandedCostMultiplier : 1f));
            return cost;
        }

        public static bool IsModQualityMod(ItemModGameData itemMod)
        {
            return (itemMod.EnchantCategory == EnchantCategory.Quality);
        }
    }
}
