/*
 * Aura attack data that extends AOE attack data with an aura component holding duration, visual
 * effect, attach and scale settings. AssignComponentLinks must run before the forwarding
 * properties are read, since it is what sets that component. The class adjusts duration by the
 * character's stats, gathers aura targets around a point from the range manager's faction list,
 * and adds a duration line to the base duration text.
 */
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
    public class AttackAuraGameData : AttackAOEGameData
    {
        public const string DataTypeID = "264e4564-e23c-468c-982c-d0a0962dbf2b";
        public const string BundleName = "attacks";
        private static AttackAuraGameData s_empty;

        public static AttackAuraGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackAuraGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Null until AssignComponentLinks runs; afterwards the found component or the shared Empty
        /// component.
        /// </summary>
        public AttackAuraComponent AttackAuraComponent { get; private set; }

        public float Duration
        {
            get
            {
                return this.AttackAuraComponent.Duration;
            }
        }
        public string VisualEffect
        {
            get
            {
                return this.AttackAuraComponent.VisualEffect;
            }
        }
        public EffectAttachMode EffectAttachMode
        {
            get
            {
                return this.AttackAuraComponent.EffectAttachMode;
            }
        }
        public EffectAttachType EffectAttachPoint
        {
            get
            {
                return this.AttackAuraComponent.EffectAttachPoint;
            }
        }
        public bool Scale
        {
            get
            {
                return this.AttackAuraComponent.Scale;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Base links are assigned first; the as cast yields null when no aura component is
            // present.
            this.AttackAuraComponent = GetComponent(typeof(AttackAuraComponent)) as AttackAuraComponent;
            if (this.AttackAuraComponent == null)
            {
                this.AttackAuraComponent = global::Game.GameData.AttackAuraComponent.Empty;
            }
        }

        /// <summary>
        /// Starts from the unadjusted Duration, recorded in breakdown when one is given; if the
        /// character has CharacterStats the value goes through AdjustDuration, otherwise the base
        /// value is returned.
        /// </summary>
        public AdjustedValue GetAdjustedDuration(GameObject character, AttackBase attack, StatBreakdown breakdown = null)
        {
            AdjustedValue adjustedValue = StatBreakdown.SetBaseValue(breakdown, this.Duration);
            CharacterStats component = ComponentUtils.GetComponent<CharacterStats>(character);
            if (component != null)
            {
                adjustedValue = component.AdjustDuration(adjustedValue, attack, breakdown);
            }
            return adjustedValue;
        }

        public void GetAuraTargets(GameObject caster, Vector3 position, GenericAbility abilityOrigin, IList<GameObject> resultList)
        {
            // Radius is the blast radius adjusted for the caster, using the origin's attack, or
            // null when there is no origin.
            float value = (float)base.GetAdjustedBlastRadius(caster, abilityOrigin != null ? abilityOrigin.Attack : null, null);
            RangeManager instance = SingletonBehavior<RangeManager>.Instance;
            // The candidate window around position.x is widened by LargestRadius to cover the
            // per-faction padding added in the exact test below.
            RangeManager.Data factionRange = instance.GetFactionRange(position.x, value + instance.LargestRadius);
            for (int i = factionRange.m_start; i < factionRange.m_end; i++)
            {
                Faction faction = instance.GetFaction(i);
                // The Unity == check also skips destroyed factions and objects.
                if (!(faction == null) && !(faction.gameObject == null))
                {
                    // Squared distances avoid a square root: with radius 3 and CachedRadius 0.5
                    // the limit is 12.25, so a faction 3.4 away (11.56) is kept, and one exactly
                    // 3.5 away is kept too, as only larger values fail.
                    float sqrMagnitude = (faction.transform.position - position).sqrMagnitude;
                    float f = value + faction.CachedRadius;
                    f *= f;
                    if (!(sqrMagnitude > f))
                    {
                        StatusEffectManager component = faction.GetComponent<StatusEffectManager>();
                        if (!(component == null))
                        {
                            Health health = faction.Health;
                            if (health != null && health.IsTargetable() && base.IsValidTarget(faction.gameObject, caster, abilityOrigin))
                            {
                                // resultList is never cleared here, so hits are appended to
                                // whatever it already holds.
                                resultList.Add(faction.gameObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the aura's unadjusted Duration, formatted by CombatTime into string-table entry
        /// 1634 in default colour, on its own line after the base text; color is passed only to the
        /// base call.
        /// </summary>
        public override string GetDurationString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            string txt = StatBlockUtils.FormatWC(GuiStringTable.GetText(1634), StatBlockUtils.StringKeyColors.Default, new object[]
            {
                GuiStringTable.CombatTime(this.Duration)
            });
            return TextUtils.Join("\n", new string[]
            {
                base.GetDurationString(instance, character, color),
                txt
            });
        }

    }
}
