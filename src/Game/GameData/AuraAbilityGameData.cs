/*
 * Describes an aura ability: a radius around the caster, which kinds of target it affects, and an
 * optional condition each target must meet. GetAdjustedAuraRadius starts from the stored radius
 * and applies the caster's CharacterStats adjustments. GetAuraTargets uses that radius to collect
 * matching game objects found through RangeManager. GetAdditionalEffects adds the adjusted radius,
 * in meters, to an ability's description text.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Onyx;

namespace Game.GameData
{
    public class AuraAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "ae3420ed-8c1d-47b3-9b70-ed4341f2cc82";
        public const string BundleName = "abilities";

        private static AuraAbilityGameData s_empty;
        public static AuraAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AuraAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Filled by AssignComponentLinks, which substitutes the Empty component when none is
        /// found. The three properties below read through it.
        /// </summary>
        public AuraAbilityComponent AuraAbilityComponent { get; private set; }

        public float AuraRadius { get { return AuraAbilityComponent.AuraRadius; } }
        public TargetType ValidTargetTypes { get { return AuraAbilityComponent.ValidTargetTypes; } }
        public PrerequisiteData AffectedTargetConditional { get { return AuraAbilityComponent.AffectedTargetConditional; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AuraAbilityComponent = GetComponent(typeof(AuraAbilityComponent)) as AuraAbilityComponent;
            if (AuraAbilityComponent == null)
            {
                AuraAbilityComponent = Game.GameData.AuraAbilityComponent.Empty;
            }
        }

        /// <summary>
        /// Aura abilities report the friendly-aura target as their self target.
        /// </summary>
        public override FormattableTarget GetSelfTarget()
        {
            return StatBlockUtils.TARGET_FRIENDLY_AURA;
        }

        /// <summary>
        /// The optional breakdown records how the final radius was built up. Callers that only need
        /// the number pass null.
        /// </summary>
        public AdjustedValue GetAdjustedAuraRadius(GameObject caster, StatBreakdown breakdown = null)
        {
            float auraRadius = StatBreakdown.SetBaseValue(breakdown, AuraRadius);
            CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(caster);
            // If the caster has no CharacterStats, the base radius is returned unchanged.
            if (characterStats != null)
            {
                auraRadius = characterStats.AdjustEffectRadius(auraRadius, null, null, breakdown);
            }

            return auraRadius;
        }

        /// <summary>
        /// Appends matching targets to resultList without clearing it first, so the caller's
        /// existing entries are kept. Nothing here excludes the caster itself: ValidTargetTypes and
        /// the prerequisite decide whether it is included.
        /// </summary>
        public void GetAuraTargets(GameObject caster, IList<GameObject> resultList)
        {
            float radius = GetAdjustedAuraRadius(caster, null);
            RangeManager rangeManager = RangeManager.Instance;
            // A coarse query by x position. It is padded by LargestRadius to match the per-faction
            // CachedRadius padding used in the exact test below. That avoids dropping candidates
            // whose centre lies outside the radius while their body reaches into it.
            RangeManager.Data factionData = rangeManager.GetFactionRange(caster.transform.position.x, (radius + rangeManager.LargestRadius));
            for (int i = factionData.m_start; i < factionData.m_end; i++)
            {
                Faction faction = rangeManager.GetFaction(i);
                // The GameObject check also skips factions whose object Unity has already
                // destroyed.
                if (faction == null || faction.gameObject == null)
                {
                    continue;
                }

                float sqrDistance = (faction.transform.position - caster.transform.position).sqrMagnitude;
                float maxRadius = radius + faction.CachedRadius;
                // Squared values are compared to avoid a square root. For example, with radius 3
                // and CachedRadius 0.5 the limit is 3.5 squared, which is 12.25. A faction 3.4
                // away (11.56) passes; one 3.6 away (12.96) is skipped.
                maxRadius *= maxRadius;

                if (sqrDistance > maxRadius)
                {
                    continue;
                }

                // Only objects that can carry status effects are kept.
                StatusEffectManager statusEffectManager = faction.GetComponentUnlikely<StatusEffectManager>();
                if (statusEffectManager == null)
                {
                    continue;
                }

                Health health = faction.Health;
                if (health == null || !health.IsTargetable())
                {
                    continue;
                }

                if (!AttackUtils.IsValidTargetType(faction.gameObject, caster, ValidTargetTypes))
                {
                    continue;
                }

                // The prerequisite is tested with caster as the source and the faction's object as
                // the target. Its exceptions are caught rather than thrown.
                if (AffectedTargetConditional != null && !Prerequisites.PassesPrerequisites(caster, faction.gameObject, faction.gameObject, AffectedTargetConditional, ExceptionMode.Catch))
                {
                    continue;
                }

                resultList.Add(faction.gameObject);
            }
        }

        public override void GetAdditionalEffects(System.Text.StringBuilder stringBuilder, GenericAbility instance, UnityEngine.GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            // The breakdown is formatted in meters. Its total is the adjusted radius, so the text
            // shows both how the radius was derived and its final value.
            StatBreakdown breakdown = new StatBreakdown(StringTableType.Gui, GuiStrings.RadiusMeters);
            breakdown.SetFormatMeters();
            breakdown.Total = GetAdjustedAuraRadius(owner, breakdown);

            string formatted = TextUtils.FormatBase(breakdown);
            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(GuiStrings.RadiusMeters), StatBlockUtils.StringKeyColors.Default, formatted));
        }
    }
}
