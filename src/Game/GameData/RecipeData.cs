/*
 * Defines a crafting recipe as game data, together with the rules for crafting with it. RecipeData
 * reads all of its settings through a RecipeComponent that AssignComponentLinks links in. The
 * CanCreate overloads decide whether the player can craft the recipe. Create performs the craft:
 * it charges money, consumes ingredients, applies item mods through ApplyMods and adds the output
 * items. Visibility and creation conditions are scripted expressions, evaluated while the shared
 * UIEnchantingManager ScriptEnchantTarget points at the item being modified and cleared
 * afterwards. RecipeDataReference resolves a recipe lazily from its ID and exposes the same
 * forwarding accessors.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using OEIFormats.FlowCharts;
using Game.UI;
using UnityEngine;

namespace Game.GameData
{
    public class RecipeData : GameDataObject, IAbilityTooltipContent, ITreeListContent, IDisplayName, IIcon
    {
        #region Creation Failure Struct

        /// <summary>
        /// A struct encapsulating the information as to why a recipe creation has failed, for display in the UI.
        /// </summary>
        public struct WhyCannotCreate
        {
            /// <summary>
            /// The general reason for failing to create.
            /// </summary>
            public readonly WhyCannotCreateReason Reason;

            /// <summary>
            /// An explanation string.
            /// </summary>
            public string Details;

            /// <summary>
            /// Creates a WhyCannotCreate struct with a default details string.
            /// </summary>
            /// <param name="reason"></param>
            public WhyCannotCreate(WhyCannotCreateReason reason)
                : this(reason, string.Empty)
            { }

            /// <summary>
            /// Creates a WhyCannotCreate struct with the specified details string.
            /// </summary>
            /// <param name="reason"></param>
            /// <param name="details"></param>
            public WhyCannotCreate(WhyCannotCreateReason reason, string details)
            {
                Reason = reason;
                Details = details;
            }

            /// <summary>
            /// Enables automatic implicit conversion from a <see cref="WhyCannotCreateReason"/> value to a WhyCannotCreate struct.
            /// </summary>
            public static implicit operator WhyCannotCreate(WhyCannotCreateReason reason)
            {
                // Goes through the one-argument constructor, so Details becomes string.Empty.
                return new WhyCannotCreate(reason);
            }
        }

        /// <summary>
        /// None is the success value that CanCreate, CanCreateModPartial,
        /// CanCreateCreationConditions and Create put into their out parameter before (or after)
        /// passing their checks.
        /// </summary>
        public enum WhyCannotCreateReason
        {
            None,
            Cost,
            Skill,
            Requirements,
            Ingredients,
            NotModdable,
            AlreadyHasMod,
            AtMaximumQualityMods,
            AtMaximumModValue,
            AtMaximumModsForCategory,
            ExistingQualityModIsBetter,
            InCombat,
            NotOwned,
            Invisible,
        }

        #endregion

        #region Constants

        /// <summary>
        /// Type identifier string; RecipeDataReference parses it into the Guid it reports from
        /// GetDataTypes.
        /// </summary>
        public const string DataTypeID = "d46a02f4-43ca-47b9-b080-b0341db9fde7";
        public const string BundleName = "items";

        #endregion

        #region Static Fields

        /// <summary>
        /// Backing store for Empty, created on first access.
        /// </summary>
        static RecipeData s_empty;

        /// <summary>
        /// When set, CanCreate returns true right after the visibility and item-mod checks, and
        /// Create skips charging money and destroying ingredients. Because it is static, it applies
        /// to every recipe at once.
        /// </summary>
        public static bool FreeRecipes;
        #endregion

        #region Static Properties

        /// <summary>
        /// Shared placeholder recipe that hides the base Empty so callers get a RecipeData;
        /// RecipeDataReference falls back to it when an ID does not resolve.
        /// </summary>
        public static new RecipeData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RecipeData();
                    // Initialised once, before the instance is first handed out.
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }
        #endregion

        /// <summary>
        /// Source of every accessor below; it is set only in AssignComponentLinks, so reading the
        /// accessors before that runs dereferences null.
        /// </summary>
        public RecipeComponent RecipeComponent { get; private set; }
        #region Unique Methods

        #region Accessors

        /// <summary>
        /// Each accessor forwards to RecipeComponent on every read; nothing is cached in this
        /// class.
        /// </summary>
        public int DisplayName { get { return RecipeComponent.DisplayName; } }
        public string GetDisplayName() { return RecipeComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return RecipeComponent.GetDisplayName(gender); }

        public CraftingLocation CraftingLocation { get { return RecipeComponent.CraftingLocation; } }
        public RecipeCategory Category { get { return RecipeComponent.Category; } }
        public Guid CategoryID { get { return RecipeComponent.CategoryID; } }
        public ConditionalExpression VisibilityConditions { get { return RecipeComponent.VisibilityConditions; } }
        public ConditionalExpression CreationConditions { get { return RecipeComponent.CreationConditions; } }

        public int Cost { get { return RecipeComponent.Cost; } }
        public float CostByValueMultiplier { get { return RecipeComponent.CostByValueMultiplier; } }
        public bool Double2HIngredientCost { get { return RecipeComponent.Double2HIngredientCost; } }

        public bool CanModifyWeapons { get { return RecipeComponent.CanModifyWeapons; } }
        public bool CanModifyArmor { get { return RecipeComponent.CanModifyArmor; } }
        public bool CanModifyShields { get { return RecipeComponent.CanModifyShields; } }
        public List<EquippableGameData> CanModifySpecificItems { get { return RecipeComponent.CanModifySpecificItems; } }

        public RecipeIngredient[] Ingredients { get { return RecipeComponent.Ingredients; } }

        public RecipeProduct[] Output { get { return RecipeComponent.Output; } }

        public ItemModGameData PrerequisiteItemMod { get { return RecipeComponent.PrerequisiteItemMod; } }
        public Guid PrerequisiteItemModID { get { return RecipeComponent.PrerequisiteItemModID; } }

        public List<ItemModGameData> ItemModsToAdd { get { return RecipeComponent.ItemModsToAdd; } }
        public List<ItemModGameData> ItemModsToRemove { get { return RecipeComponent.ItemModsToRemove; } }
        #endregion

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Falls back to RecipeComponent.Empty when no component is attached, so the forwarding
            // accessors read the empty component's values instead of going through null.
            RecipeComponent = GetComponent(typeof(RecipeComponent)) as RecipeComponent;
            if (RecipeComponent == null)
                RecipeComponent = GameData.RecipeComponent.Empty;
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public bool DoesModifyItem()
        {
            // A recipe counts as item-modifying if any of the three category flags is set or it
            // lists specific items. This result switches on the item checks in
            // CanCreateModPartial, the null-item rejection in Create and the two-handed cost
            // multiplier.
            return (CanModifyShields || CanModifyArmor || CanModifyWeapons || CanModifySpecificItems.Count > 0);
        }

        /// <summary>
        /// Gets an list of recipes that this recipe would excludes based on an item. This list may be empty, but
        /// will never be null.
        /// </summary>
        /// <param name="target">target Equippable in which to check exclusion</param>
        /// <returns></returns>
        public List<RecipeData> ExcludesRecipes(Item target)
        {
            List<RecipeData> excludedRecipes = new List<RecipeData>();
            Equippable eq = target as Equippable;
            if (eq == null)
                return excludedRecipes;
            // The mods are applied to a clone because ApplyMods changes the item it is given even
            // in testing mode; the real item stays untouched.
            Equippable copy = (Equippable)eq.Clone();
            try
            {
                ApplyMods(copy, true);
                // A recipe is listed when it can be crafted on the item now but not after this
                // recipe's mods. For example, if this recipe adds mods A and B and another adds
                // only A, the copy already has A, so the other recipe fails with AlreadyHasMod and
                // is listed.
                foreach (RecipeData recipe in eq.EquippableGameData.ApplicableRecipes)
                {
                    if (recipe == this)
                        continue;
                    // Recipes with the same add and remove sets, ignoring order, are skipped and
                    // never listed.
                    if (recipe.ItemModsToAdd.SequenceEqualIgnoreOrder(ItemModsToAdd) && recipe.ItemModsToRemove.SequenceEqualIgnoreOrder(ItemModsToRemove))
                        continue;
                    if (recipe.CanCreateModPartial(eq) && recipe.CanCreateCreationConditions(eq))
                    {
                        if (!recipe.CanCreateModPartial(copy) || !recipe.CanCreateCreationConditions(copy))
                            excludedRecipes.Add(recipe);
                    }
                }
            }
            finally
            {
                // Runs even if a check throws, so the clone is always destroyed.
                copy.Destroy();
            }
            return excludedRecipes;
        }

        public OnyxInt GetCost(Item modifyItem)
        {
            // The multiplier is 1 or 2 from GetCostMultiplier; the blessing multiplier is applied
            // on top when the global variable bb_discount_craftsman equals 1.
            float discMultiplier = GetCostMultiplier(modifyItem);

            if (GlobalVariables.Instance.GetVariable("bb_discount_craftsman") == 1)
            {
                discMultiplier *= GlobalGameSettingsGameData.Instance.BlessingCostMultiplier;
            }

            OnyxInt itemValue = modifyItem == null ? 0 : modifyItem.GetValue();
            // Price = (Cost + item value scaled by CostByValueMultiplier) scaled by the
            // multiplier. Example: Cost 100, item value 250 and CostByValueMultiplier 0.1 give 100
            // + 25 = 125. For a two-handed item on a recipe with Double2HIngredientCost, the
            // multiplier is 2, giving 250. A null item contributes a value of 0.
            return (Cost + itemValue.MultiplyAndCeil(CostByValueMultiplier)).MultiplyAndCeil(discMultiplier);
        }

        public int GetCostMultiplier(Item modifyItem)
        {
            // Returns 2 only for an item-modifying recipe with Double2HIngredientCost applied to
            // an equippable that occupies both primary and secondary slots; every other case
            // returns 1. The result scales the price in GetCost and the ingredient counts in
            // CanCreate and Create.
            if (!DoesModifyItem())
                return 1;

            Equippable eq = modifyItem as Equippable;
            if (eq != null && Double2HIngredientCost)
            {
                return (eq.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary) ? 2 : 1;
            }
            return 1;
        }

        public SkillValue GetSkillRequirement()
        {
            // Null when the category is empty; CanCreate then skips the skill check.
            return (!Category.IsEmpty()) ? Category.SkillRequirement : null;
        }

        /// <summary>
        /// Checks whether this recipe should be visible in the crafting window.
        /// </summary>
        /// <param name="location">Current crafting location.</param>
        /// <returns>True if the recipe should be visible.</returns>
        public bool IsVisible(CraftingLocation location, Equippable targetItem)
        {
            // The target is published on the shared enchanting manager so the visibility script
            // can read it. The finally block clears it so that later script evaluations do not see
            // a stale item.
            UISingletonHudWindow<UIEnchantingManager>.Instance.ScriptEnchantTarget = targetItem;
            try
            {
                // CraftingLocation.None matches every location, and the script is evaluated only
                // when the location check passes.
                return ((this.CraftingLocation == CraftingLocation.None || this.CraftingLocation == location) &&
                        ScriptManager.EvaluateExpression(VisibilityConditions));
            }
            finally
            {
                UISingletonHudWindow<UIEnchantingManager>.Instance.ScriptEnchantTarget = null;
            }
        }

        /// <summary>
        /// Checks whether this recipe can be created at all. If this recipe is meant to modify an item and a null modifyItem
        /// is passed, this will return false.
        /// </summary>
        /// <returns>True if this recipe can be created.</returns>
        public bool CanCreate(CraftingLocation location)
        {
            WhyCannotCreate whyCannotCreate;
            // Passes a null item, so an item-modifying recipe fails here: with Invisible if the
            // visibility check fails first, otherwise with NotModdable.
            return CanCreate(null, 1, location, out whyCannotCreate);
        }

        /// <summary>
        /// Checks whether the specified quantity of this recipe can be created at all. This method assumes the recipes are
        /// not to effect individual items. This method will not create individual items.
        /// </summary>
        /// <param name="quantity">How many would you like to create?</param>
        /// <param name="location">Where is the crafting location?</param>
        /// <returns>True if the specified quantity of this recipe can be created.</returns>
        public bool CanCreate(int quantity, CraftingLocation location)
        {
            WhyCannotCreate whyCannotCreate;
            return CanCreate(null, quantity, location, out whyCannotCreate);
        }

        /// <summary>
        /// Checks whether this recipe can be created for a specified item, if this recipe is meant to modify an item.
        /// If this recipe is not meant to modify an item, the modifyItem parameter is ignored.
        /// </summary>
        /// <param name="modifyItem">The item to test the recipe against.</param>
        /// <returns>True if the recipe can be created for that item.</returns>
        public bool CanCreate(Item modifyItem, CraftingLocation location)
        {
            WhyCannotCreate whyCannotCreate;
            return CanCreate(modifyItem, 1, location, out whyCannotCreate);
        }

        public bool CanCreate(Item modifyItem, int quantity, CraftingLocation location, out WhyCannotCreate whyCannotCreate)
        {
            // Checks run in a fixed order, and the first failure sets whyCannotCreate and returns:
            // visibility, item-mod checks, money, creation conditions, skill, ingredients.
            // FreeRecipes returns true after the item-mod checks, so creation conditions, skill
            // and ingredients go unchecked in that case.
            whyCannotCreate = WhyCannotCreateReason.None;

            Equippable modifyEquippable = modifyItem as Equippable;

            if (!IsVisible(location, modifyEquippable))
            {
                whyCannotCreate = WhyCannotCreateReason.Invisible;
                return false;
            }

            // CanCreateModPartial overwrites whyCannotCreate and leaves None on success.
            if (!CanCreateModPartial(modifyEquippable, out whyCannotCreate))
                return false;

            if (FreeRecipes) { return true; }

            // Taken before the checks because the ingredient loop scales by it.
            int costMultiplier = GetCostMultiplier(modifyItem);

            PlayerInventory playerInventory = GameState.PlayerCharacter.Inventory;
            // A missing inventory is reported as a Cost failure; the money needed is the per-unit
            // price times quantity.
            if (playerInventory == null || playerInventory.Money < GetCost(modifyItem) * quantity)
            {
                whyCannotCreate = WhyCannotCreateReason.Cost;
                return false;
            }

            // Evaluates the scripted creation conditions with the item as the script target; a
            // failure reports Requirements.
            if (!CanCreateCreationConditions(modifyItem, out whyCannotCreate))
                return false;

            SkillValue skillToCheck = GetSkillRequirement();
            if (skillToCheck != null)
            {
                CharacterStats playerStats = GameState.PlayerCharacter.GetComponent<CharacterStats>();

                // The skill check is skipped when the player has no CharacterStats component or
                // the requirement names no skill.
                if (playerStats != null && !Category.SkillRequirement.Skill.IsEmpty() && !Category.SkillRequirement.IsSkillEnoughWithAssists(playerStats))
                {
                    whyCannotCreate = WhyCannotCreateReason.Skill;
                    return false;
                }
            }

            if (Ingredients != null)
            {
                // Each ingredient needs its quantity × the requested count × the cost multiplier
                // across the party; for example, 3 of an ingredient at quantity 2 on a two-handed
                // item needs 12. Every listed ingredient is checked here, whether or not Create
                // later destroys it.
                int necessaryAmountMultiplier = costMultiplier * quantity;

                foreach (RecipeIngredient recipeItem in Ingredients)
                {
                    // A missing PartyManager counts as missing ingredients.
                    if (PartyManager.Instance == null || !PartyManager.Instance.PartyItemCountAtLeast(recipeItem.Item, necessaryAmountMultiplier * recipeItem.Quantity))
                    {
                        whyCannotCreate = WhyCannotCreateReason.Ingredients;
                        return false;
                    }
                }
            }

            return true;
        }

        public bool CanCreateModPartial(Equippable modifyEquippable)
        {
            WhyCannotCreate whyCannotCreate;
            return CanCreateModPartial(modifyEquippable, out whyCannotCreate);
        }

        public bool CanCreateModPartial(Equippable modifyEquippable, out WhyCannotCreate whyCannotCreate)
        {
            // Item-side checks only, and non-modifying recipes always pass. For modifying recipes,
            // the order is: null item, item held in a store inventory (NotOwned), combat, item
            // type, mods already in place, prerequisite mod.
            whyCannotCreate = WhyCannotCreateReason.None;

            if (!DoesModifyItem())
                return true;

            if (modifyEquippable == null)
            {
                whyCannotCreate = WhyCannotCreateReason.NotModdable;
                return false;
            }

            BaseInventory baseInventory = modifyEquippable.StoredInventory as BaseInventory;
            if (baseInventory != null && baseInventory.IsStore)
            {
                whyCannotCreate = WhyCannotCreateReason.NotOwned;
                return false;
            }

            if (GameState.InCombat)
            {
                whyCannotCreate = WhyCannotCreateReason.InCombat;
                return false;
            }

            if (!IsModifiableItem(modifyEquippable))
            {
                whyCannotCreate = WhyCannotCreateReason.NotModdable;
                return false;
            }

            // Fails when the item already has every mod to add and none of the mods to remove.
            // With both lists empty, All is true for both, so such a recipe always fails here.
            if ((ItemModsToAdd.All(modifyEquippable.HasItemMod) && ItemModsToRemove.All(modifyEquippable.NotHasItemMod)))
            {
                whyCannotCreate = WhyCannotCreateReason.AlreadyHasMod;
                return false;
            }

            // Enforced only when a prerequisite mod is set.
            if (!DataObject.IsNullOrEmpty(PrerequisiteItemMod) && !modifyEquippable.HasItemMod(PrerequisiteItemMod))
            {
                whyCannotCreate = WhyCannotCreateReason.Requirements;
                return false;
            }

            return true;
        }

        bool CanCreateCreationConditions(Item modifyItem)
        {
            WhyCannotCreate whyCannotCreate;
            return CanCreateCreationConditions(modifyItem, out whyCannotCreate);
        }

        bool CanCreateCreationConditions(Item modifyItem, out WhyCannotCreate whyCannotCreate)
        {
            // Uses the same publish-then-clear pattern as IsVisible, but the target here is the
            // raw Item, which may be null or not equippable.
            UISingletonHudWindow<UIEnchantingManager>.Instance.ScriptEnchantTarget = modifyItem;
            try
            {
                if (!ScriptManager.EvaluateExpression(CreationConditions))
                {
                    whyCannotCreate = new WhyCannotCreate(WhyCannotCreateReason.Requirements);
                    return false;
                }
                whyCannotCreate = WhyCannotCreateReason.None;
                return true;
            }
            finally
            {
                UISingletonHudWindow<UIEnchantingManager>.Instance.ScriptEnchantTarget = null;
            }
        }

        /// <summary>
        /// Effect the recipe on the player's inventory. This is the equivalent of UseWithoutConsume. This method assumes the recipes are
        /// not to effect individual items.
        /// </summary>
        /// <param name="forLocation">Crafting location which should be remembered by the combat events.</param>
        /// <returns>True if effecting the recipe was successful.</returns>
        public bool Create(CraftingLocation forLocation)
        {
            WhyCannotCreate whyCannotCreate;
            // Passes a null item, so item-modifying recipes return false before CanCreate is
            // reached.
            return Create(null, forLocation, out whyCannotCreate);
        }

        /// <summary>
        /// Effect the recipe on the player's inventory. This is the equivalent of UseWithoutConsume. This method assumes the recipes are
        /// not to effect individual items.
        /// </summary>
        /// <param name="forLocation">Crafting location which should be remembered by the combat events.</param>
        /// <param name="whyCannotCreate">If the creation fails, explains why.</param>
        /// <returns>True if effecting the recipe was successful.</returns>
        public bool Create(CraftingLocation forLocation, out WhyCannotCreate whyCannotCreate)
        {
            return Create(null, forLocation, out whyCannotCreate);
        }

        /// <summary>
        /// Effect the recipe on the player's inventory. This is the equivalent of UseWithoutConsume.
        /// If this recipe is meant to modify an item and a null modifyItem is passed, this will return false.
        /// </summary>
        /// <param name="modifyItem">The Item valid with <see cref="ApplyMods"/>.</param>
        /// <param name="forLocation">Crafting location which should be remembered by the combat events.</param>
        /// <returns>True if effecting the recipe was successful.</returns>
        public bool Create(Item modifyItem, CraftingLocation forLocation, out WhyCannotCreate whyCannotCreate)
        {
            // The early returns for a missing item on a modifying recipe, a missing player or a
            // missing inventory all leave whyCannotCreate as None. A false result with reason None
            // therefore means one of these cases.
            whyCannotCreate = WhyCannotCreateReason.None;
            if (DoesModifyItem() && modifyItem == null) { return false; }
            if (GameState.PlayerCharacter == null) { return false; }
            PlayerInventory playerInventory = GameState.PlayerCharacter.Inventory;
            if (playerInventory == null)
            {
                return false;
            }

            // Validates exactly one craft; the money and ingredients taken below are for a
            // quantity of 1.
            if (!CanCreate(modifyItem, 1, forLocation, out whyCannotCreate)) { return false; }

            int costMultiplier = GetCostMultiplier(modifyItem);

            if (!FreeRecipes)
            {
                PlayerInventory playerInv = GameState.PlayerCharacter.Inventory;

                // GetCost already includes the cost multiplier, so the multiplier is not applied
                // to the money a second time.
                playerInv.Money -= GetCost(modifyItem);

                // Only ingredients marked IsDestroyed are taken, scaled by the cost multiplier;
                // for example, quantity 2 on a two-handed item removes 4.
                foreach (RecipeIngredient recipeItem in Ingredients)
                {
                    if (recipeItem.IsDestroyed)
                    {
                        PartyManager.Instance.PartyDestroyItems(recipeItem.Item, recipeItem.Quantity * costMultiplier, false);
                    }
                }
            }

            // These flags record which kinds of output were made; they are used only to pick the
            // sound played at the end.
            bool enchanted = false;
            bool potion = false;
            bool scroll = false;
            bool drug = false;
            bool antidote = false;
            bool explosive = false;
            bool food = false;
            bool poison = false;

            // ApplyMods returns false for a null or non-equippable item, which is what the
            // item-less overloads pass.
            if (ApplyMods(modifyItem, false))
            {
                enchanted = true;
            }

            //Add outputs
            if (Output != null)
            {
                foreach (RecipeProduct recipeIndex in Output)
                {
                    // Non-consumable outputs are still added below; they set no flag and track no
                    // achievement.
                    ConsumableGameData pdata = recipeIndex.Item.IsEmpty() ? null : recipeIndex.Item as ConsumableGameData;
                    if (pdata != null)
                    {
                        if (pdata.Type == ConsumableType.Scroll) { scroll = true; }

                        if (pdata.Type == ConsumableType.Potion) { potion = true; }

                        if (pdata.Type == ConsumableType.Drug) { drug = true; }

                        // Drink sets the antidote flag, and Trap sets the poison flag.
                        if (pdata.Type == ConsumableType.Drink) { antidote = true; }

                        if (pdata.Type == ConsumableType.Explosive) { explosive = true; }

                        if (pdata.Type == ConsumableType.Food) { food = true; }

                        if (pdata.Type == ConsumableType.Trap) { poison = true; }
                    }

                    playerInventory.AddItemsDiscardLeftovers(recipeIndex.Item, recipeIndex.Quantity, false);

                    if (AchievementTracker.Instance && pdata != null)
                    {
                        // Scrolls, food types and potions each count unique item IDs toward their
                        // own stat, while explosives increment a plain bomb counter.
                        if (pdata.Type == ConsumableType.Scroll)
                        {
                            AchievementTracker.Instance.TrackAndIncrementIfUnique(
                                        TrackedAchievementStat.NumUniqueScrollsCreated, recipeIndex.Item.ID.ToString());
                        }
                        else if (Consumable.IsFoodType(pdata.Type))
                        {
                            AchievementTracker.Instance.TrackAndIncrementIfUnique(
                                        TrackedAchievementStat.NumUniqueFoodItemsCreated, recipeIndex.Item.ID.ToString());
                        }
                        else if (pdata.Type == ConsumableType.Potion)
                        {
                            AchievementTracker.Instance.TrackAndIncrementIfUnique(
                                        TrackedAchievementStat.NumUniquePotionsCreated, recipeIndex.Item.ID.ToString());
                        }
                        else if (pdata.Type == ConsumableType.Explosive)
                        {
                            AchievementTracker.Instance.IncrementTrackedStat(TrackedAchievementStat.NumBombsCreated);
                        }
                    }
                }
            }

            if (GlobalAudioManager.Instance != null)
            {
                // Sound precedence: an enchant wins over any output type, then potion, scroll,
                // drug, antidote, explosive, food and poison, with the generic crafted sound when
                // no flag is set.
                if (enchanted)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemEnchanted);
                }
                else if (potion)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedPotion);
                }
                else if (scroll)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedScroll);
                }
                else if (drug)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedDrug);
                }
                else if (antidote)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedAntidote);
                }
                else if (explosive)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedExplosive);
                }
                else if (food)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedFood);
                }
                else if (poison)
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCraftedPoison);
                }
                else
                {
                    UIAudioManager.Instance.Play(CraftingUIAudioEventType.ItemCrafted);
                }
            }

            return true;
        }

        public bool ApplyMods(Item modifyItem, bool isTesting)
        {
            // Returns true when a mod was attached or any removal was attempted. isTesting only
            // suppresses achievement tracking; the item itself changes either way, which is why
            // ExcludesRecipes passes a clone.
            Equippable modifyEquippable = modifyItem as Equippable;
            if (modifyEquippable == null)
                return false;

            //Modify Item
            bool modFlag = false;

            // An equipped item is unequipped before its mods change and re-equipped afterwards.
            // The slot keeps its initial value only when there is no holder, and in that case it
            // is not used.
            GameObject holder = modifyEquippable.EquippedOwner;
            EquipmentSlot slot = EquipmentSlot.Waist;
            if (holder != null)
            {
                slot = modifyEquippable.EquippedSlot;
                modifyEquippable.UnEquip(holder, slot);
            }

            bool damageRemoved = false;


            foreach (ItemModGameData itemMod in ItemModsToAdd)
            {
                if (DataObject.IsNullOrEmpty(itemMod))
                {
                    UIDebug.LogOnScreenWarning("Recipe '" + DebugName + " has a null Item Mod To Add.", UIDebug.Department.Design, 10);
                    continue;
                }

                // Attaches the mod only when ItemModIsInstanceOf is false for every mod already
                // attached.
                if (modifyEquippable.AttachedItemMods.All(itemGD => !itemMod.ItemModIsInstanceOf(itemGD)))
                {
                    modifyEquippable.AttachItemMod(itemMod);
                    modFlag = true;
                }

                // Tracking runs for every valid mod to add, even when it was already attached and
                // nothing changed.
                if (!isTesting && AchievementTracker.Instance)
                {
                    AchievementTracker.Instance.TrackAndIncrementIfUnique(TrackedAchievementStat.NumUniqueEnchantmentsCreated, itemMod.DebugName);

                    if (modifyItem.IsFullyEnchanted())
                    {
                        AchievementTracker.Instance.ForceSetTrackedStat(TrackedAchievementStat.FullyEnchantedItem, 1);
                    }
                }
            }

            foreach (ItemModGameData itemMod in ItemModsToRemove)
            {
                if (DataObject.IsNullOrEmpty(itemMod))
                {
                    UIDebug.LogOnScreenWarning("Recipe '" + DebugName + " has a null Item Mod To Remove.", UIDebug.Department.Design, 10);
                    continue;
                }

                // modFlag is set for every valid mod to remove, whether or not DestroyFirstMod
                // found a matching mod.
                modifyEquippable.DestroyFirstMod(itemMod);
                modFlag = true;

                //store off that this recipe removes damage
                if (itemMod.EnchantCategory == EnchantCategory.Repair)
                {
                    // Removing a Repair-category mod also clears durability damage; this happens
                    // once, after all removals.
                    damageRemoved = true;
                }
            }

            if (damageRemoved == true)
            {
                modifyEquippable.ClearDurabilityDamage();
            }

            // Re-equips into the slot recorded before the changes.
            if (holder != null)
                modifyEquippable.Equip(holder, slot);



            return modFlag;
        }

        public bool IsModifiableItem(Item item)
        {
            // A null Item is not modifiable; otherwise the decision is made on its ItemData.
            return (item != null && IsModifiableItem(item.ItemData));
        }
        public bool IsModifiableItem(ItemGameData item)
        {
            if (DataObject.IsNullOrEmpty(item))
            {
                return false;
            }

            // Checked in order: any weapon when weapons are allowed, shields and armor by their
            // components, then an ID match against the specific item list. The first match returns
            // true.
            EquippableGameData eqGD = item as EquippableGameData;
            //modifies all weapons
            if (CanModifyWeapons && item is WeaponGameData)
            {
                return true;
            }

            //modifies all shields
            if (CanModifyShields && eqGD != null && eqGD.GetComponent<ShieldComponent>() != null)
            {
                return true;
            }

            //modifies all armor
            if (CanModifyArmor && eqGD != null && eqGD.GetComponent<ArmorComponent>() != null)
            {
                return true;
            }

            //handles can Modify Specific Weapons
            for (int i = 0; i < CanModifySpecificItems.Count; ++i)
            {
                if (item.ID == CanModifySpecificItems[i].ID)
                {
                    return true;
                }
            }

            return false;
        }

        public IEnumerable<Item> ModifiableItemsInInventory()
        {
            // This runs lazily, only as the result is enumerated, so PartyManager.Instance is read
            // when enumeration starts. It walks the active primary party members and yields each
            // item in their inventories that this recipe can modify, skipping null members and
            // null inventories.
            List<PartyMember> partyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
            for (int p = 0; p < partyMembers.Count; ++p)
            {
                PartyMember partyMember = partyMembers[p];
                if (partyMember == null)
                    continue;

                Inventory inventory = partyMember.Inventory;
                if (inventory == null)
                    continue;

                foreach (Item item in inventory.ItemList)
                {
                    if (IsModifiableItem(item))
                    {
                        yield return item;
                    }
                }
            }
            yield break;
        }
        #endregion

        #region ITreeListContent Implementation
        // ITreeListContent Implementation
        public string GetTreeListDisplayName()
        {
            return GetDisplayName();
        }
        
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // Recipes supply no tooltip text here, and GetSpriteIcon returns no icon.
            return string.Empty;
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }
        #endregion
    }

    /// <summary>
    /// A serializable handle that stores a recipe ID and resolves it to RecipeData on first use,
    /// caching the result in m_data.
    /// </summary>
    [Serializable]
    public class RecipeDataReference : GameDataReference
    {
        #region Backing Field

        RecipeData m_data;

        #endregion
        #region Static Fields

        /// <summary>
        /// The only data type this reference accepts.
        /// </summary>
        static Guid[] s_dataTypeIDs = { new Guid(RecipeData.DataTypeID) };

        #endregion

        #region Overrides

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        #endregion

        #region Unique Fields

        public RecipeData Data
        {
            get
            {
                // After a failed lookup, m_data holds RecipeData.Empty, so later reads do not
                // retry.
                if (m_data != null)
                    return m_data;

                //assign reference
                AssignReference();

                return m_data;
            }
        }
        #endregion

        #region Static Methods

        public static implicit operator RecipeData(RecipeDataReference reference)
        {
            // Reads reference.Data, so a null reference throws NullReferenceException.
            return reference.Data;
        }
        public override void AssignReference()
        {
            base.AssignReference();

            // An unknown ID, or an object of another type, yields Empty. While the application is
            // playing, the ID is also reset to Guid.Empty; outside play mode, the stored ID is
            // kept.
            m_data = ResourceManager.GetGameDataObject(ID) as RecipeData;
            if (m_data == null)
            {
                m_data = RecipeData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        #endregion

        public RecipeComponent RecipeComponent
        {
            // Uses the same lazy resolution as Data, and the accessors below forward through it.
            get
            {
                if (m_data != null)
                    return m_data.RecipeComponent;

                AssignReference();
                return m_data.RecipeComponent;
            }
        }

        public int DisplayName { get { return RecipeComponent.DisplayName; } }
        public string GetDisplayName() { return RecipeComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return RecipeComponent.GetDisplayName(gender); }

        public CraftingLocation CraftingLocation { get { return RecipeComponent.CraftingLocation; } }
        public RecipeCategory Category { get { return RecipeComponent.Category; } }
        public Guid CategoryID { get { return RecipeComponent.CategoryID; } }
        public ConditionalExpression VisibilityConditions { get { return RecipeComponent.VisibilityConditions; } }
        public ConditionalExpression CreationConditions { get { return RecipeComponent.CreationConditions; } }

        public int Cost { get { return RecipeComponent.Cost; } }
        public float CostByValueMultiplier { get { return RecipeComponent.CostByValueMultiplier; } }
        public bool Double2HIngredientCost { get { return RecipeComponent.Double2HIngredientCost; } }

        public bool CanModifyWeapons { get { return RecipeComponent.CanModifyWeapons; } }
        public bool CanModifyArmor { get { return RecipeComponent.CanModifyArmor; } }
        public bool CanModifyShields { get { return RecipeComponent.CanModifyShields; } }
        public List<EquippableGameData> CanModifySpecificItems { get { return RecipeComponent.CanModifySpecificItems; } }

        public RecipeIngredient[] Ingredients { get { return RecipeComponent.Ingredients; } }

        public RecipeProduct[] Output { get { return RecipeComponent.Output; } }

        public ItemModGameData PrerequisiteItemMod { get { return RecipeComponent.PrerequisiteItemMod; } }
        public Guid PrerequisiteItemModID { get { return RecipeComponent.PrerequisiteItemModID; } }

        public List<ItemModGameData> ItemModsToAdd { get { return RecipeComponent.ItemModsToAdd; } }
        public List<ItemModGameData> ItemModsToRemove { get { return RecipeComponent.ItemModsToRemove; } }
    }
}
