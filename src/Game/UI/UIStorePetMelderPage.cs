/*
 * Lets the player place an appearance item in the sleeve slot and an optional item in the bonus
 * slot, both taken from the melder's item grid, and shows the fee, a suggested name and the bonus
 * effects. On meld it charges the fee and allocates a new item from EmptySleeve data. The new item
 * gets the bonus's item mods and the sleeve's name, icons and attack item, and goes into the
 * player's stash. Set must supply a PetMelder first, because Meld and CancelMeld do nothing while
 * melder is null. Refresh reruns whenever either slot's data changes, and when the page is enabled
 * after the slots are cleared.
 */
using System;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Manages the Pet Melder interface.
    /// </summary>
    public class UIStorePetMelderPage : OnyxBehavior
    {
        /// <summary>
        /// Item data allocated as the base of every melded pet; Meld does nothing while this
        /// reference is empty.
        /// </summary>
        public ItemGameDataReference EmptySleeve;
        /// <summary>
        /// Grid that displays items available for melding into pets.
        /// </summary>
        public UIInventoryItemGrid MelderGrid;
        /// <summary>
        /// The sleeve grid gives the appearance and attacks of the pet.
        /// </summary>
        public UIInventoryGridDataItem SleeveItem;
        /// <summary>
        /// The bonus slot, grants the attached itemmods to the pet.
        /// </summary>
        public UIInventoryGridDataItem BonusItem;
        /// <summary>
        /// Button which performs the actual meld operation.
        /// </summary>
        public UIMultiSpriteImageButton MeldButton;
        public TextMeshPro CostLabel;
        public TextMeshPro EffectsLabel;
        public TMP_InputField InputField;
        public UIMultiSpriteImageButton ClearButton;
        /// <summary>
        /// Player's inventory.
        /// </summary>
        private PlayerInventory playerInventory;
        /// <summary>
        /// Melder's inventory
        /// </summary>
        private BaseInventory melderInventory;

        /// <summary>
        /// Assigned only by Set; while it is null, Meld and CancelMeld return without acting.
        /// </summary>
        private PetMelder melder;

        protected override void OnyxAwake()
        {
            // Caches the player inventory if the player character already exists; otherwise Set
            // fills it in later.
            Init();
            MeldButton.onClick += OnMeldButton;
            SleeveItem.OnDataItemChanged.Subscribe(Refresh);
            BonusItem.OnDataItemChanged.Subscribe(Refresh);
            ClearButton.onClick += OnClearButton;
            base.OnyxAwake();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            MeldButton.onClick -= OnMeldButton;
            ClearButton.onClick -= OnClearButton;
            SleeveItem.OnDataItemChanged.UnsubscribeSafe(Refresh);
            BonusItem.OnDataItemChanged.UnsubscribeSafe(Refresh);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Clears both slots before refreshing, so once a melder is set the page opens empty
            // each time it is enabled.
            CancelMeld();
            Refresh();
        }

        private void OnClearButton(GameObject go)
        {
            InputField.text = string.Empty;
        }

        private void Refresh()
        {
            // Cost picks the no-bonus or with-bonus fee from global settings, depending on whether
            // the bonus slot holds data.
            CostLabel.text = GuiStringTable.Format(2586, GuiStringTable.GetText(3056), GuiStringTable.FormatMoneyColored(Cost()));

            // Any slot change overwrites whatever name was typed, using the sleeve's name or
            // clearing the field when the sleeve slot is empty.
            InputField.text = !SleeveItem.GetItemData().IsNullOrEmpty() ? SleeveItem.GetItemData().GetName() : string.Empty;

            PopulateEffectsLabel();           

            // A sleeve and enough money are required to meld; the bonus slot is optional.
            MeldButton.SetEnabled(!SleeveItem.GetItemData().IsNullOrEmpty() && CanAfford());
        }

        private void PopulateEffectsLabel()
        {
            if (BonusItem.GetItemData().IsNullOrEmpty())
            {
                EffectsLabel.text = string.Empty;
            }
            else
            {
                EquippableGameData bonusItemGameData = BonusItem.GetItemData() as EquippableGameData;
                string effectsText = string.Empty;
                if (bonusItemGameData != null)
                {
                    effectsText = bonusItemGameData.GetItemModEffects("\n");
                }

                // Bonus data that is not equippable still shows its flavor text, with an empty
                // effects part before the newline.
                EffectsLabel.text = effectsText + "\n" + BonusItem.GetItemData().GetFlavorTextObfuscated();
            }
        }

        private void OnMeldButton(GameObject go)
        {
            Meld();
        }

        private void Init()
        {
            if (GameState.PlayerCharacter)
            {
                playerInventory = GameState.PlayerCharacter.Inventory;
            }
        }

        private bool ItemFilter(Item item)
        {
            // Only items whose Created flag is false appear in the melder grid, so items that Meld
            // marks as Created are kept out.
            return item.Created == false;
        }

        private int Cost()
        {
            int cost = GlobalGameSettingsGameData.Instance.PetMeldingNoBonusCost;
            if (!BonusItem.GetItemData().IsNullOrEmpty())
            {
                cost = GlobalGameSettingsGameData.Instance.PetMeldingWithBonusCost;
            }
            return cost;
        }

        private bool CanAfford()
        {
            return GameState.PlayerCharacter.CanAfford(Cost());
        }

        public void Meld()
        {
            // Rechecks the button's conditions, plus melder, inventory and EmptySleeve, because
            // Meld is public and can be called directly.
            if (!melder || playerInventory == null || SleeveItem.GetItemData().IsNullOrEmpty()
                || EmptySleeve.IsNullOrEmpty() || !CanAfford())
            {
                return;
            }

            if (UIAudioManager.Instance != null)
            {
                UIAudioManager.Instance.Play(UIAudioEventType.CreatePet);
            }

            // The fee is read while the bonus slot is still filled, because the slots are cleared
            // only by CancelMeld at the end.
            GameState.PlayerCharacter.Money -= Cost();

            Item item = ItemManager.Allocate(EmptySleeve.Data);
            item.Created = true;

            Equippable equippable = item as Equippable;
            if (equippable != null)
            {
                if (!BonusItem.GetItemData().IsNullOrEmpty())
                {
                    EquippableGameData bonus = BonusItem.GetItemData() as EquippableGameData;
                    for (int i = 0; bonus != null && i < bonus.ItemMods.Count; ++i)
                    {
                        equippable.AttachItemMod(bonus.ItemMods[i]);
                    }                    
                }

                if (!SleeveItem.GetItemData().IsNullOrEmpty())
                {
                    // A typed name takes priority; an empty field falls back to the sleeve item's
                    // own name.
                    item.OverrideDisplayName = !string.IsNullOrEmpty(InputField.text) ? InputField.text : SleeveItem.GetItemData().GetName();
                    item.OverrideIconsItem = SleeveItem.GetItemData();
                    equippable.OverrideAttackSummonItem = SleeveItem.GetItemData() as EquippableGameData;
                }
            }

            playerInventory.StashInventory.AddItem(item);

            CancelMeld();
        }

        public void CancelMeld()
        {
            if (melder == null) return;

            SleeveItem.UnsetDataItem();
            BonusItem.UnsetDataItem();
        }

        /// <summary>
        /// Sets the instance of PetMelder for this interface.
        /// </summary>
        public void Set(PetMelder vendor)
        {
            melder = vendor;

            if (playerInventory == null && GameState.PlayerCharacter)
            {
                playerInventory = GameState.PlayerCharacter.Inventory;
            }

            melderInventory = vendor.GetComponent<BaseInventory>();

            if (melderInventory != null)
            {
                // The filter is assigned before LoadInventory so that it applies to the items
                // being loaded.
                MelderGrid.InclusionFilter = ItemFilter;
                MelderGrid.LoadInventory(melderInventory);
            }
        }
    }
}
