/*
 * Hands out the loot a game starts with: the loot lists set on this manager are rolled once, when the
 * first level of a game has loaded, and their items go to the player's inventory.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class LootManager : SingletonBehavior<LootManager>
    {
        [Tooltip("Loot lists rolled into the player's inventory when the first level of a game loads.")]
        public LootListGameDataReference[] LootSettings = new LootListGameDataReference[0];

        public void LoadFromLootSettings()
        {
            if (GameState.PlayerCharacter == null)
            {
                return;
            }
            List<Item> items = new List<Item>();
            for (int i = 0; i < LootSettings.Length; ++i)
            {
                if (!LootSettings[i].IsNullOrEmpty())
                {
                    items = LootSettings[i].Data.Evaluate(items, GameDataUtility.GetGenericRandomSeed(LootSettings[i].Data) + i * 111, true);
                }
            }
            foreach (Item item in items)
            {
                if (item != null)
                {
                    GameState.PlayerCharacter.Inventory.AddItem(item);
                }
            }
        }
    }
}
