/*
 * Consumable item record that adds type, usage, ability and spoilage data to ItemGameData and
 * builds its stat block text. IsOfType lets consumables match the generic Consumable, Food and
 * Drink item types, and GetStatBlockHelper appends consumable lines after the base item's block.
 * GetStatBlockEffects feeds the ability's effects into a shared collection before the base item
 * adds its own. AssignComponentLinks must run before any of these, since they read
 * ConsumableComponent.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;

namespace Game.GameData
{
    public class ConsumableGameData : ItemGameData
    {
        public const string DataTypeID = "ed66207e-6981-4861-8cd0-9e621b6e8316";
        public const string BundleName = "items";

        static private ConsumableGameData s_empty;
        /// <summary>
        /// Created on first access and shared by every caller as a non-null placeholder consumable.
        /// </summary>
        new static public ConsumableGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ConsumableGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public ConsumableComponent ConsumableComponent { get; private set; }
        public ConsumableType Type { get { return ConsumableComponent.Type; } }
        public FoodRestType RestType { get { return ConsumableComponent.RestType; } }
        public int UsageCount { get { return ConsumableComponent.UsageCount; } }
        public ConsumableUsageType UsageType { get { return ConsumableComponent.UsageType; } }
        public int AnimationVariation { get { return ConsumableComponent.AnimationVariation; } }

        public GenericAbilityGameData Ability { get { return ConsumableComponent.Ability; } }
        public Guid AbilityID { get { return ConsumableComponent.AbilityID; } }
        public GenericAbilityGameData PickpocketAbility { get { return ConsumableComponent.PickpocketAbility; } }
        public Guid PickpocketAbilityID { get { return ConsumableComponent.PickpocketAbilityID; } }

        public float Timer { get { return ConsumableComponent.Timer; } }

        public SkillValue SkillRequirement { get { return ConsumableComponent.SkillRequirement; } }

        public int ShipMoraleBonus { get { return ConsumableComponent.ShipMoraleBonus; } }

        public int SpoilHours { get { return ConsumableComponent.SpoilHours; } }

        /// <summary>
        /// Calls the base first so item links are set, then uses the component type's Empty
        /// placeholder when this record has no ConsumableComponent.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            ConsumableComponent = GetComponent(typeof(ConsumableComponent)) as ConsumableComponent;
            if (ConsumableComponent == null)
            {
                ConsumableComponent = Game.GameData.ConsumableComponent.Empty;
            }
        }

        /// <summary>
        /// Every consumable counts as Consumable; Food and Drink match only when Type agrees, so a
        /// drink never matches ItemType.Food; other types go to the base item check.
        /// </summary>
        public override bool IsOfType(ItemType itemType)
        {
            if (itemType == ItemType.Consumable)
            {
                return true;
            }

            if (itemType == ItemType.Food)
            {
                return Type == ConsumableType.Food;
            }

            if (itemType == ItemType.Drink)
            {
                return Type == ConsumableType.Drink;
            }

            return base.IsOfType(itemType);
        }

        public override string GetStatBlockHelper(Item instance, GameObject owner, StatusEffectFormatMode formatMode, bool advancedMode, StatBlockUtils.StringKeyColors color)
        {
            // instance may be null or not a Consumable, which leaves consumableInstance null so
            // the uses and ability lines use only the static data.
            Consumable consumableInstance = instance as Consumable;
            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(owner);

            var str = new StringBuilder();
            // The base item block is written first, so consumable lines follow it.
            str.AppendLine(base.GetStatBlockHelper(instance, owner, formatMode, advancedMode, color));

            if (Type == ConsumableType.Scroll)
            {
                // A zero skill value writes no requirement line; otherwise the line is red when
                // the owner's stats fall short and white when they suffice.
                if (SkillRequirement.Value != 0)
                {
                    if (!SkillRequirement.IsSkillEnough(stats))
                    {
                        str.Append(TextTagging.CreateColorTag(Color.red));
                    }
                    else
                    {
                        str.Append(TextTagging.CreateColorTag(Color.white));
                    }
                    Onyx.StringBuilderExtender.AppendGuiFormat(str, 76, IntUtils.ToStringObfuscate(SkillRequirement.Value), SkillRequirement.Skill.GetDisplayName());
                    str.AppendLine("</color>");
                }
            }

            // Skipped only for a single fixed use. Remaining uses show only for an instance whose
            // count differs from UsageCount: a per-rest item with 1 of 3 left fills string 451
            // with 1 and 3, then wraps it with string 450.
            if (UsageCount != 1 || UsageType != ConsumableUsageType.Fixed)
            {
                string usesString;
                if (consumableInstance != null && consumableInstance.UsesRemaining != UsageCount)
                {
                    usesString = Onyx.StringUtility.Format(GuiStringTable.GetText(451), consumableInstance.UsesRemaining, UsageCount);  // {0} of {1} remaining.
                }
                else
                {
                    usesString = IntUtils.ToStringObfuscate(UsageCount);
                }

                if (UsageType == ConsumableUsageType.PerEncounter)
                {
                    usesString = GuiStringTable.Format(449, usesString);   // {0} per encounter
                }
                else if (UsageType == ConsumableUsageType.PerRest)
                {
                    usesString = GuiStringTable.Format(450, usesString);   // {0} per rest
                }

                str.AppendLine(StatBlockUtils.FormatWC(GuiStringTable.GetText(448), color, usesString));    // USES {0}
            }

            // Food and drink show the ShipMoraleBonus line even when the bonus is zero.
            if (Type == ConsumableType.Food || Type == ConsumableType.Drink)
            {
                str.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(4271), color, TextUtils.NumberBonus(ShipMoraleBonus)));
            }

            // Shown only while an enabled challenge matches FoodSpoilsPredicate; a negative
            // SpoilHours hides the line, and the hours are shown as a game time interval.
            if (GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.FoodSpoilsPredicate) && SpoilHours >= 0)
            {
                str.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(5152), color, Game.GameData.GameTimeInterval.FromHours(SpoilHours).ToStringObfuscate()));
            }

            if (!IsNullOrEmpty(Ability))
            {
                // SetUpAbility runs before Ability.GetString reads consumableInstance.Ability on
                // the following lines.
                if (consumableInstance != null)
                {
                    consumableInstance.SetUpAbility(owner);
                }

                // GetString both returns the ability text and fills consumeEffects; effects are
                // collected even for food types, whose ability text is left out.
                StringEffects consumeEffects = new StringEffects();
                string abilityString = Ability.GetString(consumableInstance?.Ability, owner, consumeEffects, StatusEffectFormatMode.Default, color);

                if (!Consumable.IsFoodType(Type) && !string.IsNullOrEmpty(abilityString))
                {
                    str.AppendLine(abilityString.Trim());
                }

                // The ON USE line appears only in tooltip mode and only when the ability produced
                // at least one effect.
                if (formatMode == StatusEffectFormatMode.Tooltip && consumeEffects.Count > 0)
                {
                    str.Append(StatBlockUtils.PropertyOpenTagLight);
                    str.Append(GuiStringTable.GetText(1604));//ON USE
                    str.Append(StatBlockUtils.PropertyCloseTag);
                    str.Append(' ');
                    str.AppendLine(StatBlockUtils.StringEffects(consumeEffects, false, string.Empty, GuiStringTable.Comma()));
                }
            }
            // Trim removes the trailing newline of the last AppendLine and the leading one an
            // empty base block leaves.
            return str.ToString().Trim();
        }

        /// <summary>
        /// Adds the ability's effects with no instance, at default mode and colors, before the base
        /// item adds its own, and returns whatever the base returns.
        /// </summary>
        public override StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            if (!IsNullOrEmpty(Ability))
            {
                Ability.GetString(null, owner, stringEffects, StatusEffectFormatMode.Default, StatBlockUtils.StringKeyColors.Default);
            }

            return base.GetStatBlockEffects(stringEffects, owner);
        }
    }
}
