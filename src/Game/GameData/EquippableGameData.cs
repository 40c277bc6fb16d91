/*
 * Describes equippable item data and builds its inspect text, through two classes.
 * EquippableGameData finds its EquippableComponent in AssignComponentLinks, and most of its
 * properties read through that component. It keeps a lazy list of the recipes that can modify the
 * item, and the enchant checks use that list. GetStatBlockHelper builds the item's display text
 * section by section, using the attached components and the optional live instance.
 * EquippableGameDataReference resolves a GUID into EquippableGameData the first time it is read,
 * and exposes the same forwarding properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.UI;

namespace Game.GameData
{
    public class EquippableGameData : ItemGameData, IStatusEffectContextChildSource
    {
        /// <summary>
        /// Hides the base type's identifier, so lookups made through this class use the equippable
        /// data type. The same GUID is the first entry in
        /// EquippableGameDataReference.s_dataTypeIDs.
        /// </summary>
        public new const string DataTypeID = "36a7ac2e-c34e-4944-af25-3dd0b6947365";
        public new const string BundleName = "items";
        
        /// <summary>
        /// Holds the shared placeholder. It stays null until Empty is first read.
        /// </summary>
        static private EquippableGameData s_empty = null;
        /// <summary>
        /// Builds the placeholder once, on first access, and returns that same object afterwards.
        /// Failed reference lookups fall back to it, so callers get an object rather than null.
        /// </summary>
        static new public EquippableGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new EquippableGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }
        
        /// <summary>
        /// Set only by AssignComponentLinks. Every forwarding property below dereferences it, so
        /// they can be read only after component links have been assigned.
        /// </summary>
        public new EquippableComponent EquippableComponent { get; private set; }
        
        // Component References
        public Game.GameData.WeaponType EquipmentType
        {
            // Each forwarding property returns the component's value as it is. When the data
            // object has no EquippableComponent, these read from EquippableComponent.Empty
            // instead.
            get { return this.EquippableComponent.EquipmentType; }
        }
        
        public Game.GameData.PermittedEquipmentSlot EquipmentSlot
        {
            get { return this.EquippableComponent.EquipmentSlot; }
        }
        
        public AppearancePiece AppearancePiece
        {
            get { return this.EquippableComponent.AppearancePiece; }
        }
        
        public List<Game.GameData.ItemModGameData> ItemMods
        {
            get { return this.EquippableComponent.ItemMods; }
        }
        
        public Game.GameData.ItemVisualEffect[] OnEquipVisualEffects
        {
            get { return this.EquippableComponent.OnEquipVisualEffects; }
        }
        
        public List<Game.GameData.CharacterClassGameData> RestrictedToClass
        {
            get { return this.EquippableComponent.RestrictedToClass; }
        }
        
        public bool RestrictedToPlayer
        {
            get { return this.EquippableComponent.RestrictedToPlayer; }
        }
        
        public OEIFormats.FlowCharts.ConditionalExpression EquipConditionals
        {
            get { return this.EquippableComponent.EquipConditionals; }
        }
        
        public Game.GameData.GenericAbilityGameData ProficientAbility
        {
            get { return this.EquippableComponent.ProficientAbility; }
        }
        
        public System.Guid ProficientAbilityID
        {
            get { return this.EquippableComponent.ProficientAbilityID; }
        }
        
        public bool CannotUnequip
        {
            get { return this.EquippableComponent.CannotUnequip; }
        }
        
        public string ItemRendererPrefab
        {
            get { return this.EquippableComponent.ItemRendererPrefab; }
        }
        
        public string ItemModel
        {
            get { return this.EquippableComponent.ItemModel; }
        }
        
        public string AnimationController
        {
            get { return this.EquippableComponent.AnimationController; }
        }
        
        public string PaperdollOverrideRenderer
        {
            get { return this.EquippableComponent.PaperdollOverrideRenderer; }
        }
        
        public Game.GameData.AttackSummonGameData AttackSummon
        {
            get { return this.EquippableComponent.AttackSummon; }
        }
        
        public System.Guid AttackSummonID
        {
            get { return this.EquippableComponent.AttackSummonID; }
        }
        
        public bool CannotSheathe
        {
            get { return this.EquippableComponent.CannotSheathe; }
        }
        
        public VisualStateVisualEffect[] PropVisualEffects
        {
            get { return this.EquippableComponent.PropVisualEffects; }
        }
        // End of Component References
        
        public override void AssignComponentLinks()
        {
            // The base links are assigned first, so inherited component properties are ready
            // before this class adds its own link.
            base.AssignComponentLinks();
            
            // Component References
            this.EquippableComponent = this.GetComponent(typeof(EquippableComponent)) as EquippableComponent;
            // If the component is missing, the shared Empty component takes its place. The
            // forwarding properties then return that component's defaults instead of failing on
            // null.
            if (this.EquippableComponent == null)
            {
                this.EquippableComponent = EquippableComponent.Empty;
            }
            // End of Component References
        }
        
        /// <summary>
        /// This is null until the cache is first built. Null means "not computed yet", which is
        /// different from an empty list meaning "no recipe fits".
        /// </summary>
        List<RecipeData> m_applicableRecipes = null;
        /// <summary>
        /// The list is built on first read and then reused. When no recipe fits, the list is empty
        /// rather than null.
        /// </summary>
        public List<RecipeData> ApplicableRecipes
        {
            get 
            {
                if (m_applicableRecipes == null)
                {
                    CacheApplicableRecipes();
                }
                
                return m_applicableRecipes;
            }
        }
        
        public void NotifyGameDataReloaded()
        {
            // Dropping the cache makes the next ApplicableRecipes read scan all recipes again.
            // Call this after recipe data changes, or the old matches stay in use.
            m_applicableRecipes = null;
        }
        
        private void CacheApplicableRecipes()
        {
            // The guard keeps a second call from rebuilding the list or adding duplicate entries.
            if (m_applicableRecipes == null)
            {
                m_applicableRecipes = new List<RecipeData>();
                
                // A recipe is kept only if it reports that it can modify this item. The check uses
                // the data alone, with no instance, so the result can be shared by every instance.
                foreach(RecipeData recipe in CustomGameDataLookup.GetAllRecipes())
                {
                    if (recipe.IsModifiableItem(this))
                    {
                        m_applicableRecipes.Add(recipe);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns true as soon as any cached recipe passes the visibility and prerequisite checks
        /// for this instance. With no cached recipes, it returns false.
        /// </summary>
        public bool HasApplicableEnchantments(Equippable instance)
        {
            foreach(RecipeData recipe in ApplicableRecipes)
            {
                // The cached list already holds only recipes that can modify the item, so only the
                // instance-dependent part of the check runs here.
                if (IsApplicableRecipeAssumeModifiable(recipe, instance))
                {
                    return true;
                }
            }
            
            return false;
        }
        
        public override bool IsOfType(ItemType itemType)
        {
            // Every equippable counts as Equippable. Shield and Armor depend on having the
            // matching component. Any other type is left to the base class.
            if (itemType == ItemType.Equippable)
            {
                return true;
            }
            else if (itemType == ItemType.Shield && GetComponent<ShieldComponent>() != null)
            {
                return true;
            }
            else if (itemType == ItemType.Armor && GetComponent<ArmorComponent>() != null)
            {
                return true;
            }
            
            return base.IsOfType(itemType);
        }
        
        /// <summary>
        /// This is the full check for a recipe that may not be in the cache. It tests whether the
        /// recipe can modify the item first, then visibility and prerequisite.
        /// </summary>
        public bool IsApplicableRecipe(RecipeData recipe, Equippable instance)
        {
            return recipe.IsModifiableItem(this) && IsApplicableRecipeAssumeModifiable(recipe, instance);
        }
        
        /// <summary>
        /// The caller must already know the recipe can modify this item. This method checks only
        /// visibility and the prerequisite mod.
        /// </summary>
        private bool IsApplicableRecipeAssumeModifiable(RecipeData recipe, Equippable instance)
        {
            // Visibility depends on the location currently set on the enchanting UI singleton, so
            // the same recipe can pass or fail as that location changes. A recipe with no
            // prerequisite mod passes the second test.
            return recipe.IsVisible(UISingletonHudWindow<UIEnchantingManager>.Instance.ForLocation, instance) && 
                   (DataObject.IsNullOrEmpty(recipe.PrerequisiteItemMod) || CanHaveItemMod(recipe.PrerequisiteItemMod, instance));
        }
        
        /// <summary>
        /// Checks whether the instance has the mod or could get it. When a prerequisite is itself
        /// added by another recipe, the check follows the chain back through
        /// IsApplicableRecipeAssumeModifiable.
        /// </summary>
        public bool CanHaveItemMod(ItemModGameData itemMod, Equippable instance)
        {
            // A mod already on the instance counts at once. With a null instance, only recipes can
            // satisfy the check.
            if (instance != null && instance.HasItemMod(itemMod))
            {
                return true;
            }
            // Example: recipe B requires mod A. B applies only if the instance has A, or if some
            // cached recipe that adds A is visible and has its own prerequisite met.
            foreach(RecipeData recipe in ApplicableRecipes)
            {
                if (recipe.ItemModsToAdd.Contains(itemMod) && IsApplicableRecipeAssumeModifiable(recipe, instance))
                {    
                    return true;
                }
            }
            return false;
        }
        
        
        
        /// <summary>
        /// The base returns an empty string, so GetStatBlockHelper adds a blank line for items
        /// without an attack unless a subclass overrides this.
        /// </summary>
        public virtual string GetAttackString(
            GameObject owner, 
            StatusEffectContext context, 
            StatBlockUtils.StringKeyColors color)
        {
            return string.Empty;
        }
        
        /// <summary>
        /// Builds one entry per visible mod, in list order. Each entry is the mod's bold, tagged
        /// display name, then ": " and its stat text when there is any. The delimiter follows every
        /// entry, including the last.
        /// </summary>
        public string GetItemModEffects(string delimiter)
        {
            System.Text.StringBuilder itemModEffects = new System.Text.StringBuilder();
            
            foreach (var itemMod in ItemMods)
            {
                // Hidden mods add nothing, not even a delimiter.
                if (itemMod.HideFromUI)
                {
                    continue;
                }

                // Example with delimiter "\n": a mod with no stat text produces
                // "<b><xg>Name</xg></b>\n".
                itemModEffects.Append("<b>");
                
                itemModEffects.Append("<xg>");
                itemModEffects.Append(itemMod.GetDisplayName());
                itemModEffects.Append("</xg>");

                itemModEffects.Append("</b>");
				
                // The mod's inspect-window text is stripped of color symbols and trailing
                // whitespace. Without this, a mod whose text is only whitespace would still get ":
                // ".
                string statBlockHelper = NGUITools.StripColorSymbols(
                    itemMod.GetStatBlockHelper(null, null, StatusEffectFormatMode.InspectWindow, false).TrimEnd());
				
                // Text that is empty after trimming leaves the bare name with no colon.
                if (!string.IsNullOrEmpty(statBlockHelper))
                {
                    itemModEffects.Append(": ");
                    itemModEffects.Append(statBlockHelper);
                }
				
                // Appended even when the text is empty, so entries always stay separated.
                itemModEffects.Append(delimiter);
            }
            return itemModEffects.ToString();
        }
    
        /// <summary>
        /// Builds the inspect or tooltip text in a fixed order: value, quality mod, restrictions,
        /// charges, attack, armor, shield, mod effects, soulbinding, then the base item text. A
        /// null instance describes the data alone. An Equippable instance adds its own attack,
        /// charges, mods and binding state.
        /// </summary>
        public override string GetStatBlockHelper(
            Item instance, 
            GameObject owner, 
            StatusEffectFormatMode formatMode = StatusEffectFormatMode.Default, 
            bool advancedMode = false,
            StatBlockUtils.StringKeyColors color = StatBlockUtils.StringKeyColors.Indent)
        {
            // The text keeps the order of this method's steps. Any new section should be placed
            // where it belongs in that order.
            System.Text.StringBuilder statBlockHelper = new System.Text.StringBuilder();
            
            // This is null when there is no instance or when the instance is not an Equippable.
            // The sections that need instance data are then skipped or use the data object.
            Equippable instanceEquippable = instance as Equippable;
            
            // Tooltips leave out the value line and the blank line after it.
            if (formatMode != StatusEffectFormatMode.Tooltip)
            {
                // A live instance shows its own value block. Without one, the data's value is
                // shown only when it is nonzero.
                if (instance != null)
                {
                    statBlockHelper.AppendLine(instance.GetValueBlock());
                }
                else if (GetValue() != 0)
                {
                    statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                        GuiStringTable.GetText(2576),
                        StatBlockUtils.StringKeyColors.Default,
                        GuiStringTable.Format(466, IntUtils.ToStringObfuscate(GetValue()))));
                }

                // A blank separator follows the value section, even when no value line was
                // written.
                statBlockHelper.AppendLine();
            }
            
            // Only the first quality mod found is shown. The loop stops at the break.
            if (instanceEquippable != null && instanceEquippable.AttachedItemMods != null && instanceEquippable.AttachedItemMods.Count > 0)
            {
                for (int i = 0; i < instanceEquippable.AttachedItemMods.Count; i++)
                {
                    if (instanceEquippable.AttachedItemMods[i].IsQualityMod)
                    {
                        statBlockHelper.AppendLine(StatBlockUtils.FormatWC(
                            GuiStringTable.GetText(4429),
                            color, 
                            IDisplayNameUtilities.GetName(instanceEquippable.AttachedItemMods[i])));
                        break;
                    }
                }
            }

            // The restriction line appears when there is a class list or a player-only flag. The
            // player text comes first, then a comma only if classes follow. Example: player-only
            // with two classes gives "label Player, ClassA, ClassB".
            if ((RestrictedToClass != null && RestrictedToClass.Count > 0) || RestrictedToPlayer)
            {
                statBlockHelper.Append(StatBlockUtils.FormatPropertyAlone(GuiStringTable.GetText(1004), color));
                statBlockHelper.Append(' ');
                if (RestrictedToPlayer)
                {
                    statBlockHelper.Append(GuiStringTable.GetText(4964));
                    if (RestrictedToClass != null && RestrictedToClass.Count > 0)
                    {
                        statBlockHelper.Append(GuiStringTable.Comma());
                    }
                }
                statBlockHelper.AppendLine(TextUtils.FuncJoin(cl => cl.GetDisplayName(), RestrictedToClass, GuiStringTable.Comma()));
            }
            
            // Status effects from the instance, or from this data when there is no instance,
            // adjust the attack and armor numbers below.
            StatusEffectContext statContext = new StatusEffectContext();
            if (instanceEquippable != null)
            {
                statContext.AddDataOwner(instanceEquippable);
            }
            else
            {
                statContext.AddDataOwner(this);
            }

            if (instanceEquippable != null)
            {
                // Shows the largest remaining charge count among visible charged mods. Example:
                // charged mods with 3 and 5 charges left show 5. Hidden mods are ignored.
                OnyxInt chargesLeft = 0;
                bool hasCharges = false;
                
                for (int i = 0; i < instanceEquippable.AttachedItemMods.Count; i++)
                {
                    ItemMod itemMod = instanceEquippable.AttachedItemMods[i];
                    if (!itemMod.ItemModData.HideFromUI && instanceEquippable.AttachedItemMods[i].Charged)
                    {
                        chargesLeft = OnyxInt.Max(chargesLeft, itemMod.GetChargesLeft());
                        hasCharges = true;
                    }
                }

                // The charges line is written only if at least one visible mod is charged, so an
                // item with no charged mods never shows 0.
                if (hasCharges)
                {
                    statBlockHelper.AppendLine(StatBlockUtils.FormatWC(GuiStringTable.GetText(1924), color, chargesLeft));
                }
            }
            
            // The wear line appears only when the global durability debug switch is on and an
            // instance is present.
            if (Equipment.DurabilityDebug && instanceEquippable != null)
            {
                statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC("(DEBUG) Wear", color, instanceEquippable.GetDurabilityDamage().ToString()));
            }
            
            // A live attack on the instance is described directly. Otherwise the virtual
            // GetAttackString gives the text for the data alone.
            if (instanceEquippable != null && instanceEquippable.Attack != null)
            {
                StringEffects none = new StringEffects();
                statBlockHelper.AppendLine(instanceEquippable.Attack.GetString(none, owner, statContext, color));
            }
            else
            {
                statBlockHelper.AppendLine(GetAttackString(owner, statContext, color));
            }
            
            // The armor section shows a default rating, then a list of immunities and of damage
            // types whose rating differs, then the speed effect.
            ArmorComponent armorComponent = GetComponent<ArmorComponent>();
            if (armorComponent != null)
            {
                // The default rating is adjusted by the context's armor-rating effects with no
                // damage type given. Its breakdown total becomes the baseline for the per-type
                // comparison below.
                StatBreakdown defaultArmorRatingBreakdown = StatBreakdownUtility.AllocateArmorBreakdown();
                AdjustedValue defaultArmorRating = armorComponent.GetDefaultArmorRating(owner, defaultArmorRatingBreakdown);

                defaultArmorRatingBreakdown.Total = statContext.CalculateValueForStat(
                    defaultArmorRating,
                    StatusEffectType.ArmorRating,
                    defaultArmorRatingBreakdown);

                statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                    GuiStringTable.GetText(4463), 
                    color, 
                    TextUtils.FormatBase(defaultArmorRatingBreakdown)));

                List<string> immunities = new List<string>();

                // Steps through damage types in enum order, starting at Slash, while the integer
                // value stays below 8.
                for(DamageType damageType = DamageType.Slash; (int)damageType < 8; ++damageType)
                {
                    // An immune type is listed as immune and its rating is not computed.
                    if (armorComponent.IsImmune(damageType))
                    {
                        immunities.Add(GuiStringTable.GetDamageTypeString(damageType) + ": " + GuiStringTable.GetText(2187));
                    }
                    else
                    {
                        StatBreakdown armorRatingBreakdown = StatBreakdownUtility.AllocateArmorBreakdown();
                        AdjustedValue armorRating = armorComponent.GetArmorRating(damageType, owner, armorRatingBreakdown);

                        // Each type's rating is adjusted with that damage type in the query, so
                        // effects tied to one type are counted here but not in the default.
                        armorRating = statContext.CalculateValueForStat(
                            armorRating,
                            StatusEffectType.ArmorRating,
                            new StatusEffectQueryParams()
                            {
                                DamageType = damageType
                            },
                            armorRatingBreakdown);
                        
                        // A type is listed only if its adjusted rating differs from the default
                        // total, or if the armor overrides it. Types that match the default are
                        // left out to keep the list short.
                        if (armorRating != defaultArmorRatingBreakdown.Total || armorComponent.HasOverrideArmorRating(damageType))
                        {
                            armorRatingBreakdown.Total = armorRating;
                            // Tooltips use a "type: rating" layout. The inspect window uses a
                            // localized format string instead.
                            if (formatMode == StatusEffectFormatMode.Tooltip)
                            {
                                immunities.Add(GuiStringTable.GetDamageTypeString(damageType) + ": " + TextUtils.FormatBase(armorRatingBreakdown));
                            }
                            else
                            {
                                immunities.Add(string.Format(GuiStringTable.GetText(1605), TextUtils.FormatBase(armorRatingBreakdown), GuiStringTable.GetDamageTypeString(damageType)));
                            }
                        }
                    }
                }
                // Immunities and rating differences share one joined, comma-separated line. The
                // line's label and layout depend on whether this is a tooltip.
                if (immunities.Count > 0)
                {
                    if (formatMode == StatusEffectFormatMode.Tooltip)
                    {
                        statBlockHelper.AppendGuiFormat(1731, TextUtils.FuncJoin(s => s, immunities, GuiStringTable.Comma()));
                        statBlockHelper.AppendLine();
                    }
                    else
                    {
                        statBlockHelper.AppendLine(
                            StatBlockUtils.FormatPropertyWC(
                                GuiStringTable.GetText(4464), 
                                color, 
                                TextUtils.FuncJoin(s => s, immunities, GuiStringTable.Comma())));
                    }
                }
                
                bool tacticalModeEnabled = TacticalModeManager.IsTacticalModeEnabled;
                // The label for the speed line changes with whether tactical mode is on. The value
                // is the same either way.
                int speedPenaltyGuiStringID = !tacticalModeEnabled ? 1542 : 5173;
                
                // The speed factor is turned into its reciprocal before formatting. Example: a
                // factor of 0.8 gives a multiplier of 1.25.
                statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                    GuiStringTable.GetText(speedPenaltyGuiStringID), 
                    StatBlockUtils.StringKeyColors.Default,
                    TextUtils.MultiplierAsPercentBonus(1f / armorComponent.SpeedFactor)));
            }
            
            // The shield section always shows the category and deflection. Reflex and accuracy
            // lines appear only when nonzero.
            ShieldComponent shieldComponent = GetComponent<ShieldComponent>();
            if (shieldComponent != null)
            {
                statBlockHelper.AppendLine(GuiStringTable.Format(1421, GuiStringTable.GetShieldCategoryString(shieldComponent.ShieldType)));
                
                // Outside tooltips, stat labels get glossary link tags so they can be followed in
                // the inspect window. Tooltips show plain labels.
                if (formatMode == StatusEffectFormatMode.Tooltip)
                {
                    statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                       GuiStringTable.GetText(40), 
                       color, 
                       IntUtils.ToStringObfuscate(shieldComponent.BaseDeflectBonus)));
                }
                else
                {
                    statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                       Glossary.AddUrlTags(GuiStringTable.GetText(40)), 
                       color, 
                       IntUtils.ToStringObfuscate(shieldComponent.BaseDeflectBonus)));
                }
                
                if (shieldComponent.BaseReflexBonus != 0)
                {
                    if (formatMode == StatusEffectFormatMode.Tooltip)
                    {
                        statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                            GuiStringTable.GetText(42), 
                            color, 
                            TextUtils.NumberBonus(shieldComponent.BaseReflexBonus)));
                    }
                    else
                    {
                        statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                            Glossary.AddUrlTags(GuiStringTable.GetText(42)), 
                            color, 
                            TextUtils.NumberBonus(shieldComponent.BaseReflexBonus)));
                    }
                }
                if (shieldComponent.BaseAccuracyBonus != 0)
                {
                    if (formatMode == StatusEffectFormatMode.Tooltip)
                    {
                        statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                            GuiStringTable.GetText(369), 
                            color, 
                            TextUtils.NumberBonus(shieldComponent.BaseAccuracyBonus)));
                    }
                    else
                    {
                        statBlockHelper.AppendLine(StatBlockUtils.FormatPropertyWC(
                            Glossary.AddUrlTags(GuiStringTable.GetText(369)), 
                            color, 
                            TextUtils.NumberBonus(shieldComponent.BaseAccuracyBonus)));
                    }
                }
            }
            
            // Mod effects come from the instance when there is one, so mods attached at runtime
            // are listed. Otherwise the data's own ItemMods are used.
            string itemModEffects = string.Empty;
            if (instanceEquippable != null)
            {
                itemModEffects = instanceEquippable.GetItemModEffects("\n");
            }
            else
            {
                itemModEffects = GetItemModEffects("\n");
            }
            
            // The underlined heading and the blank line before it are added only when at least one
            // mod produced text.
            if (!string.IsNullOrEmpty(itemModEffects))
            {
                statBlockHelper.AppendLine();
                statBlockHelper.AppendLine("<b><u>" + GuiStringTable.GetText(1213) + "</u></b>");
                statBlockHelper.AppendLine(itemModEffects);
            }
            
            // The soulbinding section shows the bound character and class when the instance is
            // bound. Otherwise it shows only which classes can bind it, if there are any.
            SoulbindComponent soulbind = GetComponent<SoulbindComponent>();
            if (soulbind != null)
            {
                // An empty list of class names stays empty and is not wrapped in its format
                // string, so the later checks can skip it.
                string possibleCharacterClassNames = soulbind.GetBindableClassesString();
                if (!string.IsNullOrEmpty(possibleCharacterClassNames))
                {
                    possibleCharacterClassNames = GuiStringTable.Format(2034, possibleCharacterClassNames);
                }
                if (instanceEquippable != null && instanceEquippable.Soulbind != null && instanceEquippable.Soulbind.IsBound)
                {
                    // The bound character's name is followed by the bound class, formatted into
                    // one line along with the list of possible classes.
                    string boundCharacterName = instanceEquippable.Soulbind.GetBoundCharacterName() + 
                        GuiStringTable.Format(1731, IDisplayNameUtilities.GetName(instanceEquippable.Soulbind.GetBoundClass()));
                    statBlockHelper.AppendGuiFormat(2037, boundCharacterName);
                    if (!string.IsNullOrEmpty(possibleCharacterClassNames))
                    {
                        statBlockHelper.AppendGuiFormat(1731, possibleCharacterClassNames);
                    }
                    statBlockHelper.AppendLine();
                }
                else if(!string.IsNullOrEmpty(possibleCharacterClassNames))
                {
                    statBlockHelper.AppendLine(possibleCharacterClassNames);
                }
            }
            
            // The base item's text always comes last, after every equippable section.
            statBlockHelper.Append(base.GetStatBlockHelper(instance, owner, formatMode, advancedMode, color));
            return statBlockHelper.ToString();
        }
        
        public override InspectWindowType GetInspectWindowType()
        {
            // Items with a grimoire component open the grimoire inspect window. Every other
            // equippable uses the large window.
            if (GetComponent<GrimoireComponent>() != null)
            {
                return InspectWindowType.Grimoire;
            }

            return InspectWindowType.Large;
        }

        #region IStatusEffectContextChildSource implementation

        /// <summary>
        /// Adds this item's mod data to the caller's buffer and returns that same buffer, so the
        /// caller's status effect context also collects effects from the item's mods. Entries
        /// already in the buffer are kept.
        /// </summary>
        public IList<IStatusEffectContextSource> GetChildStatusEffectSources(IList<IStatusEffectContextSource> buffer)
        {
            buffer.AddRange(ItemMods);
            return buffer;
        }

        #endregion
    }
    
    /// <summary>
    /// A serializable GUID handle for equippable data. The data is looked up on first read and then
    /// cached in m_data.
    /// </summary>
    [System.Serializable]
    public class EquippableGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until the reference is first resolved. After a failed lookup it holds the shared
        /// Empty object, not null.
        /// </summary>
        private EquippableGameData m_data;
        /// <summary>
        /// Two data type GUIDs are accepted. The first equals EquippableGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[]{new System.Guid("36a7ac2e-c34e-4944-af25-3dd0b6947365"), new System.Guid("0b8d1b3a-2a8f-4e62-a716-6986e6bbd3a1")}; //ToolGen
        public override System.Guid[] GetDataTypes()
        {
            return EquippableGameDataReference.s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }
        
        /// <summary>
        /// Resolves the reference once, then returns the cached object on later reads. Because
        /// AssignReference falls back to Empty, the result is never null.
        /// </summary>
        public EquippableGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        /// <summary>
        /// Lets a reference be used where EquippableGameData is expected. The reference itself must
        /// not be null, because its Data property is read.
        /// </summary>
        public static implicit operator EquippableGameData(EquippableGameDataReference reference)
        {
            return reference.Data;
        }
        
        /// <summary>
        /// Runs the base assignment first, then looks up this ID. A missing object, or one of
        /// another type, resolves to the Empty placeholder.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            
            m_data = ResourceManager.GetGameDataObject(this.ID) as EquippableGameData;
            
            if (m_data == null)
            {
                m_data = EquippableGameData.Empty;
                
                // While the game is running, an ID that failed to resolve is cleared to
                // Guid.Empty. In the editor the ID is kept, so the serialized value is not
                // changed.
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        
        // Shortcuts to components
        public ItemComponent ItemComponent
        {
            get
            {
                // Each shortcut returns the component from the cached data once it is resolved.
                // After a failed lookup, that component belongs to the Empty placeholder.
                if (m_data != null)
                {
                    return m_data.ItemComponent;
                }
                
                // If we don't already have the data, assign it
                AssignReference();
                return m_data.ItemComponent;
            }
        }
        
        public EquippableComponent EquippableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.EquippableComponent;
                }
                
                // If we don't already have the data, assign it
                AssignReference();
                return m_data.EquippableComponent;
            }
        }
        
        // Component References
        public Game.GameData.WeaponType EquipmentType
        {
            // These forward through the EquippableComponent shortcut, so reading any of them
            // resolves the reference if that has not been done yet.
            get { return this.EquippableComponent.EquipmentType; }
        }
        
        public Game.GameData.PermittedEquipmentSlot EquipmentSlot
        {
            get { return this.EquippableComponent.EquipmentSlot; }
        }
        
        public AppearancePiece AppearancePiece
        {
            get { return this.EquippableComponent.AppearancePiece; }
        }
        
        public List<Game.GameData.ItemModGameData> ItemMods
        {
            get { return this.EquippableComponent.ItemMods; }
        }
        
        public Game.GameData.ItemVisualEffect[] OnEquipVisualEffects
        {
            get { return this.EquippableComponent.OnEquipVisualEffects; }
        }
        
        public List<Game.GameData.CharacterClassGameData> RestrictedToClass
        {
            get { return this.EquippableComponent.RestrictedToClass; }
        }
        
        public bool RestrictedToPlayer
        {
            get { return this.EquippableComponent.RestrictedToPlayer; }
        }
        
        public OEIFormats.FlowCharts.ConditionalExpression EquipConditionals
        {
            get { return this.EquippableComponent.EquipConditionals; }
        }
        
        public Game.GameData.GenericAbilityGameData ProficientAbility
        {
            get { return this.EquippableComponent.ProficientAbility; }
        }
        
        public System.Guid ProficientAbilityID
        {
            get { return this.EquippableComponent.ProficientAbilityID; }
        }
        
        public bool CannotUnequip
        {
            get { return this.EquippableComponent.CannotUnequip; }
        }
        
        public string ItemRendererPrefab
        {
            get { return this.EquippableComponent.ItemRendererPrefab; }
        }
        
        public string ItemModel
        {
            get { return this.EquippableComponent.ItemModel; }
        }
        
        public string AnimationController
        {
            get { return this.EquippableComponent.AnimationController; }
        }
        
        public string PaperdollOverrideRenderer
        {
            get { return this.EquippableComponent.PaperdollOverrideRenderer; }
        }
        
        public Game.GameData.AttackSummonGameData AttackSummon
        {
            get { return this.EquippableComponent.AttackSummon; }
        }
        
        public System.Guid AttackSummonID
        {
            get { return this.EquippableComponent.AttackSummonID; }
        }
        
        public bool CannotSheathe
        {
            get { return this.EquippableComponent.CannotSheathe; }
        }
        
        public VisualStateVisualEffect[] PropVisualEffects
        {
            get { return this.EquippableComponent.PropVisualEffects; }
        }
        // End of Component References
    }
}
