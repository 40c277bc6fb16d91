/*
 * Shows a tooltip breaking down one stat of the character held by the parent selector. Stat picks
 * the kind of stat, and Attribute, Defense, Skill, DamageType and Offhand supply the extra
 * parameter that kind needs. GetBreakdown builds a StatBreakdown header, then passes it to the
 * matching CharacterStats calculation, whose result becomes the total. OnTooltip shows the result
 * next to the first child widget when called with over true. It hides the global tooltip when
 * called with false or when the component is disabled.
 */
using Game.GameData;
using Onyx;
using System;
using UnityEngine;

namespace Game.UI
{
    public class UIStatBreakdownTrigger : UIParentSelectorListener<CharacterStats>
    {
        /// <summary>
        /// Obsolete members stay in place because Unity stores enum fields by integer value;
        /// removing them would shift Damage and every later value and change what saved components
        /// select.
        /// </summary>
        public enum Style
        {
            None,
            Attribute,
            Defense,
            Skill,
            [Obsolete("Interrupt is no longer a stat")]
            OBSOLETE_Interrupt,
            [Obsolete("Concentration is no longer a stat")]
            OBSOLETE_Concentration,
            Damage,
            ArmorRating,
            Accuracy,
            Penetration,
            Health,
            Initiative
        }

        public Style Stat;
        /// <summary>
        /// Each parameter is read only for its style: Attribute, Defense, Skill, DamageType for
        /// ArmorRating, and Offhand for Damage, Accuracy and Penetration.
        /// </summary>
        public AttributeType Attribute = AttributeType.Count;
        public DefenseType Defense = DefenseType.None;
        public SkillGameDataReference Skill = new SkillGameDataReference();
        public DamageType DamageType;
        public bool Offhand;

        /// <summary>
        /// Looked up on the first shown tooltip and then cached as the tooltip anchor.
        /// </summary>
        private IUIWidget m_widget;

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Hiding here keeps a tooltip from staying up after its trigger is disabled.
            UIBaseTooltip.GlobalHide();
        }

        private void OnTooltip(bool over)
        {
            if (!over)
            {
                UIBaseTooltip.GlobalHide();
            }
            else
            {
                var breakdown = GetBreakdown();
                // A null breakdown, from None, the obsolete styles or an empty skill reference,
                // shows no tooltip.
                if (breakdown != null)
                {
                    if (m_widget == null)
                        m_widget = GetComponentInChildren<IUIWidget>();

                    UIAbilityTooltip.GlobalShow(m_widget, breakdown);
                }
            }
        }

        protected virtual StatBreakdown GetBreakdown()
        {
            // SelectedObject must be set for every style that reaches a calculation, since stats
            // is used without a null check.
            CharacterStats stats = ParentSelector.SelectedObject;

            StatBreakdown breakdown = null;
            switch (Stat)
            {
                case Style.Skill:
                    if (!Skill.IsNullOrEmpty())
                    {
                        breakdown = new StatBreakdown(Skill.Data);
                        // The breakdown is passed into the calculation to be filled while
                        // computing, and the returned value becomes Total; most cases below follow
                        // this pattern.
                        breakdown.Total = stats.CalculateSkill(Skill.Data, breakdown);
                    }
                    break;
                case Style.Attribute:
                    breakdown = new StatBreakdown(CustomGameDataLookup.GetAttributeGameDataObject(Attribute));
                    breakdown.Total = stats.CalculateAttribute(Attribute, breakdown);
                    break;
                case Style.Defense:
                    breakdown = new StatBreakdown(GuiStringTable.GetDefenseTypeDatabaseString(Defense),
                        GuiStringTable.GetDefenseTypeDescriptionDatabaseString(Defense), UICharacterStatIconGetter.GetDefenseTypeSprite(Defense));
                    // Defense is computed with an empty attack and null/false for the remaining
                    // arguments, so no specific attack is considered.
                    breakdown.Total = stats.CalculateDefense(Defense, GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty, null, false, false, breakdown);
                    break;
                case Style.Damage:
                    Equipment equipment = stats.GetComponent<Equipment>();
                    // Without an Equipment component the attack is null; Offhand selects the
                    // secondary attack instead of the primary.
                    AttackBase attackBase = equipment ? (Offhand ? equipment.SecondaryAttack : equipment.PrimaryAttack) : null;
                    breakdown = new StatBreakdown(StringTableType.Gui, GuiStrings.Damage);
                    // Damage sets no Total. It fills BaseValueRange from the attack's damage range
                    // and lets AdjustDamageDealt apply modifiers through a DamageInfo with no
                    // target. Without an attack, only the header remains.
                    if (attackBase != null)
                    {
                        breakdown.BaseValueRange = attackBase.AttackData.DamageData.Range;
                        var damageInfo = new DamageInfo(null, 0, attackBase);
                        stats.AdjustDamageDealt(damageInfo.Target, damageInfo, breakdown);
                    }
                    break;
                case Style.ArmorRating:
                    breakdown = StatBreakdownUtility.AllocateArmorBreakdown();
                    breakdown.Total = stats.CalculateArmorRating(DamageType, breakdown);
                    // Example: a specific type such as fire gets its name as qualifier; All and
                    // None stay unqualified.
                    if (DamageType != DamageType.All && DamageType != DamageType.None)
                        breakdown.NameQualifier = GuiStringTable.GetDamageTypeString(DamageType);
                    break;
                case Style.Accuracy:
                    Equipment accuracyEquipment = stats.GetComponent<Equipment>();
                    AttackBase accuracyAttackBase = accuracyEquipment ? (Offhand ? accuracyEquipment.SecondaryAttack : accuracyEquipment.PrimaryAttack) : null;
                    breakdown = new StatBreakdown(StringTableType.Gui, GuiStrings.Accuracy, "CS_Accuracy");
                    // Accuracy is still computed when no attack was found, with null passed as the
                    // attack.
                    breakdown.Total = stats.CalculateAccuracy(accuracyAttackBase, null, breakdown);
                    break;
                case Style.Penetration:
                    Equipment penetrationEquipment = stats.GetComponent<Equipment>();
                    AttackBase penetrationAttackBase = penetrationEquipment ? (Offhand ? penetrationEquipment.SecondaryAttack : penetrationEquipment.PrimaryAttack) : null;
                    breakdown = new StatBreakdown(StringTableType.Gui, GuiStrings.Penetration, "CS_Penetration");
                    // No attack gives a penetration total of 0 rather than suppressing the
                    // tooltip.
                    breakdown.Total = penetrationAttackBase != null ? (float)penetrationAttackBase.GetPenetrationRating(breakdown, null) : 0f;
                    break;
                case Style.Health:
                    breakdown = new StatBreakdown(StringTableType.Gui, GuiStrings.Health, "CS_Health");
                    breakdown.Total = stats.CalculateMaxHealth(breakdown);
                    break;
                case Style.Initiative:
                    breakdown = new StatBreakdown(StringTableType.Gui, GuiStrings.Initiative);
                    breakdown.Total = stats.CalculateInitiative(breakdown);
                    break;
            }

            return breakdown;
        }
    }
}
