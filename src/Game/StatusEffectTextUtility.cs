/*
 * Turns status effects into the tooltip, character-sheet, party-bar and stat-block text shown to
 * players. GetDisplayString produces the text for one effect, from an override description, the
 * type's display string (positional or named), or the effect's attack or child effects.
 * ListToString joins several of those strings and adds duration suffixes and colour tags.
 * ListToStringEffects walks effects and their children into a StringEffects collector for stat
 * blocks. Every method is static, but results depend on global tactical-mode state, so the same
 * effect can read differently in tactical mode (per-turn intervals, tactical override text, hidden
 * short durations).
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Onyx;

namespace Game
{
    /// <summary>
    /// Holds no state of its own; every method reads its inputs and the global TacticalModeManager
    /// and StatusEffectManager data at call time.
    /// </summary>
    public static class StatusEffectTextUtility
    {
        /// <summary>
        /// Fills positional placeholders such as {0} and {1} in display strings. Each case picks
        /// the format key the value is rendered with. For example, Damage supplies the straight
        /// value as {0} and the damage type as {1}, while Push supplies only a distance as {0}.
        /// </summary>
        public static string LegacyGetDisplayString (string fstring, StatusEffectFormatProvider formatProvider, IStatusEffectDisplayCommon statusEffect)
        {
            switch (statusEffect.GameData.StatusEffectType)
            {
                case Game.GameData.StatusEffectType.BonusCritToHitChance:
                case Game.GameData.StatusEffectType.BonusGrazeToHitChance:
                case Game.GameData.StatusEffectType.BonusGrazeToHitChanceMeleeOneHand:
                case Game.GameData.StatusEffectType.BonusGrazeToMissChance:
                case Game.GameData.StatusEffectType.BonusHitToCritChance:
                case Game.GameData.StatusEffectType.BonusHitToGrazeChance:
                case Game.GameData.StatusEffectType.BonusMissToGrazeChance:
                case Game.GameData.StatusEffectType.EnemyCritToHitChance:
                case Game.GameData.StatusEffectType.EnemyDeflectReflexHitToGrazeChance:
                case Game.GameData.StatusEffectType.EnemyFortitudeWillHitToGrazeChance:
                case Game.GameData.StatusEffectType.EnemyGrazeToMissChance:
                case Game.GameData.StatusEffectType.EnemyHitToGrazeChance:
                case Game.GameData.StatusEffectType.EnemyReflexGrazeToMissChance:
                    // Types that change attack-result odds render their value as a plain percent.
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "percent"));
                case Game.GameData.StatusEffectType.GrimoireCooldownBonus:
                case Game.GameData.StatusEffectType.WeaponSwitchCooldownBonus:
                case Game.GameData.StatusEffectType.WoundDelay:
                    // Cooldown and delay types render as a duration bonus, not as a raw number.
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "durationbonus"));
                case Game.GameData.StatusEffectType.EnemyDamageMultiplier:
                    // Two arguments here: the template must hold both {0} for the percent bonus
                    // and {1} for the damage type.
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "percentbonus"), formatProvider.FormatDamageType (statusEffect, string.Empty));
                case Game.GameData.StatusEffectType.Damage:
                case Game.GameData.StatusEffectType.DamageShield:
                case Game.GameData.StatusEffectType.DamagePlusStatusEffect:
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "straight"), formatProvider.FormatDamageType (statusEffect, string.Empty));
                case Game.GameData.StatusEffectType.ArmorSpeedFactorAdj:
                case Game.GameData.StatusEffectType.DOTTickMult:
                    // The "-percentbonus" key is passed for types whose display reads in the
                    // opposite sense to the stored multiplier; the provider decides how that key
                    // renders.
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "-percentbonus"));
                case Game.GameData.StatusEffectType.AccuracyAgainstRace:
                    // The race argument is asked for in its plural form so that the text reads as
                    // accuracy against a whole group.
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect), formatProvider.FormatRace (statusEffect, "plural"));
                case Game.GameData.StatusEffectType.Push:
                case Game.GameData.StatusEffectType.EngagementRadius:
                    return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "distance"));
                default:
                    // Other types follow their stat-mod operator. An additive modifier shows its
                    // unformatted value, and any other operator, for example a multiplier, shows
                    // as a percent bonus.
                    if (StatusEffectManager.GetTypeData (statusEffect.GameData.StatusEffectType).OperatorType == Game.GameData.StatusEffectStatModOperatorType.Add)
                    {
                        return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect));
                    }
                    else
                    {
                        return Onyx.StringUtility.Format (fstring, formatProvider.FormatValue (statusEffect, "percentbonus"));
                    }
            }
        }

        /// <summary>
        /// Both typed overloads only cast to the shared display interface. Cast is lazy, so an
        /// element that does not implement it throws only once the main overload enumerates the
        /// sequence.
        /// </summary>
        public static string ListToString (StatusEffectListFormatProvider formatProvider, IEnumerable<StatusEffectInstance> statusEffects)
        {
            return ListToString (formatProvider, statusEffects.Cast<IStatusEffectDisplayCommon> ());
        }

        public static string ListToString (StatusEffectListFormatProvider formatProvider, IEnumerable<Game.GameData.StatusEffectGameData> statusEffects)
        {
            return ListToString (formatProvider, statusEffects.Cast<IStatusEffectDisplayCommon> ());
        }

        /// <summary>
        /// Joins the visible effects into one string. When all effects share one duration, a single
        /// duration suffix goes after the whole list rather than after each item. The sequence is
        /// enumerated several times (Any, the duration scan, AddRange), so a lazy query is
        /// re-evaluated on each pass.
        /// </summary>
        public static string ListToString (StatusEffectListFormatProvider formatProvider, IEnumerable<IStatusEffectDisplayCommon> statusEffects)
        {
            // An empty input gives an empty string, and no format provider members are read.
            if (!statusEffects.Any ())
            {
                return string.Empty;
            }

            StringBuilder statusEffectString = new StringBuilder ();

            // Only the character sheet and party bar show live time remaining and suspension or
            // hostility colours. Every other mode shows the base duration with no colours.
            bool showDefaultTimeRemaining = formatProvider.FormatMode == StatusEffectFormatMode.CharacterSheet
                || formatProvider.FormatMode == StatusEffectFormatMode.PartyBar;
            bool applySuppressedColor = formatProvider.FormatMode == StatusEffectFormatMode.CharacterSheet
                || formatProvider.FormatMode == StatusEffectFormatMode.PartyBar;

            // The rest window lists one effect per line. Every other mode uses the localized comma
            // separator.
            string comma = GuiStringTable.Comma();
            if (formatProvider.FormatMode == StatusEffectFormatMode.RestWindow)
            {
                comma = "\n";
            }

            // The origin's owning object is looked up once here and passed into each
            // duration-string call.
            GameObject originCharacter = null;
            if(formatProvider.EffectFormatProvider.Origin != null)
            {
                originCharacter = formatProvider.EffectFormatProvider.Origin.GetStatusEffectOriginGameObjectOwner();
            }

            // A duration of -1 marks "nothing recorded yet". A non-null sameDurationEffect after
            // the scan means every non-null effect had the same duration, and that effect stands
            // in for the group's shared suffix.
            IStatusEffectDisplayCommon sameDurationEffect = null;
            float duration = -1;
            // Durations 10, 10, 10 leave sameDurationEffect set, so one suffix is added at the
            // end. Durations 10 and 5 clear it at the second effect and stop the scan, so each
            // effect gets its own suffix below.
            foreach (var effect in statusEffects)
            {
                if (effect == null)
                {
                    continue;
                }
                // This matches the first step of GetEffectDurationString: time left in live modes,
                // base duration otherwise.
                float effectDuration;
                if (showDefaultTimeRemaining)
                {
                    effectDuration = effect.GetDurationLeft (formatProvider.EffectFormatProvider.Origin);
                }
                else
                {
                    effectDuration = effect.BaseDuration;
                }

                // The first seen effect sets the reference. A negative duration keeps this branch
                // open, so the next effect replaces it.
                if (duration < 0)
                {
                    sameDurationEffect = effect;
                    duration = effectDuration;
                }
                else if (effectDuration != duration)
                {
                    // Exact float inequality decides the split, so 10 and 10.0001 count as
                    // different durations.
                    sameDurationEffect = null;
                    duration = -1;
                    break;
                }
            }

            // The list is a working copy. Removing entries here and below does not touch the
            // caller's sequence.
            var effectsList = new List<IStatusEffectDisplayCommon>();
            effectsList.AddRange(statusEffects);
            // The loop runs backwards so RemoveAt does not shift entries that are still to be
            // visited. Each child check looks at the list as it stands, after later entries may
            // already have been removed.
            for (int i = effectsList.Count - 1; i >= 0; i--)
            {
                //do not display a no type status effect that has child effects
                if (effectsList[i].GameData.StatusEffectType == Game.GameData.StatusEffectType.None
                    && StatusEffectUtility.HasChildEffect(effectsList[i], effectsList))
                {
                    effectsList.RemoveAt(i);
                }
            }

            // Entries are taken from the front until the list is empty, so output order follows
            // input order.
            while (effectsList.Count > 0)
            {
                IStatusEffectDisplayCommon effect = effectsList[0];
                // Only live instances can be suspended. For plain game data this is null and the
                // suspended branch is skipped.
                StatusEffectInstance effectInstance = effect as StatusEffectInstance;
                effectsList.RemoveAt(0);
                // A hidden effect is dropped before any text is built, so it adds no separator.
                if (!effect.ShowInUI(formatProvider.FormatMode, formatProvider.AdvancedMode))
                {
                    continue;
                }

                string effectString = effect.GetDisplayString(formatProvider.EffectFormatProvider);

                // A per-effect suffix is added only when the durations differed and the effect is
                // timed. Effects with another duration type get no suffix here.
                if (sameDurationEffect == null && effect.DurationType == Game.GameData.StatusEffectDurationType.UseDurationTime)
                {
                    string effectTrueDuration = GetEffectDurationString(formatProvider, effect, showDefaultTimeRemaining, originCharacter);
                    // In tactical mode, an effect shorter than the immediate-time threshold gets
                    // no duration text at all.
                    if (TacticalModeManager.IsTacticalModeEnabled && effect.BaseDuration < TacticalModeManager.ImmediateTimeThreshold)
                    {
                    }
                    else if (formatProvider.FormatMode == StatusEffectFormatMode.PartyBar)
                    {
                        // The party bar appends a compact bracketed duration to the effect string,
                        // whatever the application type.
                        effectString += GuiStringTable.Format(1731 /* " ({0})" */, effectTrueDuration);
                    }
                    else if (effect.GameData.ApplicationType == Game.GameData.StatusEffectApplyType.ApplyAtEnd)
                    {
                        // Apply-at-end and apply-over-time effects name how the duration applies.
                        // The remaining effects use the plain bracketed form.
                        effectString = GuiStringTable.Format(1547 /* "{0} ({1} at end of combat)" */, effectString, effectTrueDuration);
                    }
                    else if (effect.GameData.ApplicationType == Game.GameData.StatusEffectApplyType.ApplyOverTime)
                    {
                        effectString = GuiStringTable.Format(1402 /* "{0} ({1} over time)" */, effectString, effectTrueDuration);
                    }
                    else
                    {
                        effectString = GuiStringTable.Format(1665 /* "{0} ({1})" */, effectString, effectTrueDuration);
                    }
                }

                // Colour tags wrap the text after any duration suffix, so the suffix takes the
                // same colour.
                if (applySuppressedColor)
                {
                    Onyx.PresetColor suppressedColor;
                    // Suspension takes priority over hostility. A suspended hostile effect gets
                    // the hostile-suppressed colour, not the plain hostile colour.
                    if (effectInstance != null && effectInstance.IsSuspended)
                    {
                        if (effect.GameData.IsHostile)
                        {
                            effectString = TextTagging.CreateColorTag(UIGlobalColor.Instance.HostileSuppressedEffect) + effectString + "</color>";
                        }
                        else
                        {
                            effectString = TextTagging.CreateColorTag(UIGlobalColor.Instance.SuppressedEffect) + effectString + "</color>";
                        }
                    }
                    else if (effect.GameData.IsHostile)
                    {
                        // Live hostile effects are red-styled on the character sheet, and use the
                        // other preset in the party bar, the only other mode that reaches here.
                        suppressedColor = formatProvider.FormatMode == StatusEffectFormatMode.CharacterSheet ? PresetColor.NegativeText : PresetColor.MiscomponentText;
                        effectString = UIGlobalColor.Instance.GetColorOpenTag (suppressedColor) + effectString + "</color>";
                    }
                }

                // An empty effect string adds no separator, so no double commas appear.
                if (!string.IsNullOrEmpty (effectString))
                {
                    if (statusEffectString.Length > 0)
                    {
                        statusEffectString.Append(comma);
                    }
                    statusEffectString.Append (effectString);
                }
            }

            // The shared suffix is added only when some text was produced and the shared effect is
            // timed. Its formatting mirrors the per-effect rules above, including the tactical
            // short-duration skip.
            if (statusEffectString.Length > 0 && sameDurationEffect != null
                && sameDurationEffect.DurationType == Game.GameData.StatusEffectDurationType.UseDurationTime)
            {
                string effectTrueDuration = GetEffectDurationString(formatProvider, sameDurationEffect, showDefaultTimeRemaining, originCharacter);
                if (TacticalModeManager.IsTacticalModeEnabled && sameDurationEffect.BaseDuration < TacticalModeManager.ImmediateTimeThreshold)
                {
                    return statusEffectString.ToString();
                }
                else if (formatProvider.FormatMode == StatusEffectFormatMode.PartyBar)
                {
                    return statusEffectString.ToString() + GuiStringTable.Format(1731 /* " ({0})" */, effectTrueDuration);
                }
                else if (sameDurationEffect.GameData.ApplicationType == Game.GameData.StatusEffectApplyType.ApplyAtEnd)
                {
                    return GuiStringTable.Format(1547 /* "{0} ({1} at end of combat)" */, statusEffectString.ToString(), effectTrueDuration);
                }
                else if (sameDurationEffect.GameData.ApplicationType == Game.GameData.StatusEffectApplyType.ApplyOverTime)
                {
                    return GuiStringTable.Format(1402 /* "{0} ({1} over time)" */, statusEffectString.ToString(), effectTrueDuration);
                }
                else
                {
                    return GuiStringTable.Format(1665 /* "{0} ({1})" */, statusEffectString.ToString(), effectTrueDuration);
                }
            }

            return statusEffectString.ToString ();
        }

        /// <summary>
        /// In live modes, formats the remaining time against the base length. In other modes it
        /// builds a seconds-formatted StatBreakdown, which CalculateDuration fills with the parts
        /// that make up the duration, and formats that breakdown.
        /// </summary>
        private static string GetEffectDurationString (StatusEffectListFormatProvider formatProvider,
            IStatusEffectDisplayCommon statusEffect, bool useTimeRemaining, GameObject originCharacter)
        {
            float effectBaseLength;
            float effectDuration;
            StatBreakdown breakdown = null;
            // This flag carries showDefaultTimeRemaining from ListToString, so both paths agree on
            // which duration is shown.
            if (useTimeRemaining)
            {
                effectBaseLength = statusEffect.BaseDuration;
                effectDuration = statusEffect.GetDurationLeft (formatProvider.EffectFormatProvider.Origin);
            }
            else
            {
                // The breakdown is created only in this branch. Its non-null value is what selects
                // the breakdown return below.
                breakdown = new StatBreakdown (StringTableType.Gui);
                breakdown.SetFormatSeconds ();
                effectBaseLength = statusEffect.BaseDuration;
                // The calculated duration becomes the breakdown total, so the formatted text ends
                // with the computed value.
                breakdown.Total = effectDuration = (float)statusEffect.GameData.CalculateDuration (formatProvider.EffectFormatProvider.Origin, breakdown: breakdown);
            }

            if (breakdown != null)
            {
                return formatProvider.FormatDuration (breakdown);
            }

            // Reached only in live modes, with the base length and the time remaining.
            return formatProvider.FormatDuration (effectBaseLength, effectDuration);
        }

        /// <summary>
        /// The typed overloads only cast the elements to the display interface and forward to the
        /// main overload.
        /// </summary>
        public static void ListToStringEffects (StatusEffectListFormatProvider formatProvider,
            IEnumerable<StatusEffectInstance> effects, IStatusEffectContextDataSource source,
            FormattableTarget targetFormat, string targetQualifiers, Game.GameData.TargetType externalTarget, StringEffects stringEffects)
        {
            ListToStringEffects (formatProvider, effects.Cast<IStatusEffectDisplayCommon> (), source, targetFormat, targetQualifiers, externalTarget, stringEffects);
        }

        public static void ListToStringEffects (StatusEffectListFormatProvider formatProvider,
            IEnumerable<Game.GameData.StatusEffectGameData> effects, IStatusEffectContextDataSource source,
            FormattableTarget targetFormat, string targetQualifiers, Game.GameData.TargetType externalTarget, StringEffects stringEffects)
        {
            ListToStringEffects (formatProvider, effects.Cast<IStatusEffectDisplayCommon> (), source, targetFormat, targetQualifiers, externalTarget, stringEffects);
        }

        /// <summary>
        /// Adds stat-block entries to stringEffects in two passes. The first pass expands trigger
        /// effects into their attacks or child effects through recursion. The second lists the
        /// remaining effects directly, grouped by affliction. stringEffects is shared across the
        /// recursion and records which effects and attacks are already included.
        /// </summary>
        public static void ListToStringEffects (StatusEffectListFormatProvider formatProvider,
            IEnumerable<IStatusEffectDisplayCommon> effects, IStatusEffectContextDataSource source,
            FormattableTarget targetFormat, string targetQualifiers, Game.GameData.TargetType externalTarget, StringEffects stringEffects)
        {
            // An empty sequence returns at once, before any grouping or provider access.
            if (!effects.Any ())
            {
                return;
            }

            // Recursive calls run inside this loop, so child entries reach stringEffects before
            // this level's own directly listed effects.
            foreach (var effect in effects)
            {
                //it is possible, given legacy content, to have multiple
                //attack sources. Do not apply more than once
                if (stringEffects != null)
                {
                    // An effect is marked before the visibility check. A hidden effect therefore
                    // still blocks later copies of the same game data.
                    if (stringEffects.IsStatusEffectIncluded (effect.GameData))
                    {
                        continue;
                    }
                    else
                    {
                        stringEffects.MarkStatusEffectIncluded (effect.GameData);
                    }
                }

                // Hidden effects are not expanded, so their attacks and children add nothing.
                if (!effect.ShowInUI(formatProvider.FormatMode, formatProvider.AdvancedMode))
                {
                    continue;
                }

                // The attack used for expansion comes from the origin chain when the origin
                // supports it. Otherwise the origin itself is tried as an attack, and the result
                // may be null.
                IStatusEffectOrigin originSE = formatProvider.Origin as IStatusEffectOrigin;
                AttackBase attackBase = originSE != null ? originSE.GetOriginOfType<AttackBase>() : formatProvider.Origin as AttackBase;
                GameObject casterCharacter = formatProvider.EffectFormatProvider.Origin != null ? formatProvider.EffectFormatProvider.Origin.GetStatusEffectOriginGameObjectOwner() : null;
                // When the effect has its own attack, that attack's main target wording replaces
                // the caller's target format for this effect.
                var attackValue = effect.GameData.AttackValue;
                var attackTargetFormat = new FormattableTarget(
                    !DataObject.IsNullOrEmpty(attackValue) ? attackValue.GetMainTargetString() : targetFormat);
                // The event format string is formatted with the effect, with a literal "{0}" as
                // its first argument so a {0} slot is left for the target text filled in later.
                attackTargetFormat.AdditionalFormatCall = Game.GameData.StatusEffectManagerGameData.Instance.GetStatusEffectEventFormatString(effect.GameData.EventValue);
                attackTargetFormat.AdditionalFormatCall = StringUtility.Format(formatProvider.EffectFormatProvider, attackTargetFormat.AdditionalFormatCall, "{0}", effect);
                // The standalone event text is joined onto the caller's qualifiers, so child
                // effects listed under this trigger show which event fires them.
                string eventString = Game.GameData.StatusEffectManagerGameData.Instance.GetStatusEffectEventStandaloneString(effect.GameData.EventValue);
                eventString = StringUtility.Format(formatProvider.EffectFormatProvider, eventString, effect);
                // Enemy-directed triggers use a target form that also carries the event wording.
                var enemyTargetFormat = new FormattableTarget(
                    StatusEffectUtility.IsEventEnemyTarget(effect.GameData.EventValue) ? 3392 /* "{0} enemy" */ : 3391 /* "enemy" */);
                string additionalTargetQualifiers = TextUtils.Join(GuiStringTable.Comma(), targetQualifiers, eventString);
                // The tactical override is used only when it exists and tactical mode is on. For
                // example, with the tactical value at -1, the standard override is used even in
                // tactical mode.
                int overrideDescriptionString = effect.GameData.OverrideDescriptionStringTactical < 0 || !TacticalModeManager.IsTacticalModeEnabled
                    ? effect.GameData.OverrideDescriptionString
                    : effect.GameData.OverrideDescriptionStringTactical;
                // Expansion happens only when no override description applies. An overridden
                // effect is listed by its own text in the second pass instead.
                if (overrideDescriptionString < 0)
                {
                    switch (effect.GameData.StatusEffectType)
                    {
                        case Game.GameData.StatusEffectType.AttackTargetOnEvent:
                            if (stringEffects != null)
                            {
                                // An attack override adds a fixed description line instead of
                                // expanding the attack. Otherwise the attack is expanded once, and
                                // marking it first stops a second trigger that shares it from
                                // adding it again.
                                if (effect.GameData.AttackOverrideValue != Game.GameData.OverrideAttackValue.None)
                                {
                                    AddAttackOverrideStringEffect(effect, attackTargetFormat, stringEffects);
                                }
                                else if (!stringEffects.IsAttackIncluded(attackValue) && !DataObject.IsNullOrEmpty(attackValue))
                                {
                                    // Expansion uses a multiplier of 1 and no target-type filter.
                                    stringEffects.MarkAttackIncluded(attackValue);
                                    attackValue.AddEffects(attackBase, attackTargetFormat, casterCharacter, 1f, stringEffects, Game.GameData.TargetType.None, null);
                                }
                            }
                            break;
                        case Game.GameData.StatusEffectType.AttackEnemyOnEvent:
                        case Game.GameData.StatusEffectType.AttackEnemyOnEventWithChance:
                            if (stringEffects != null)
                            {
                                if (effect.GameData.AttackOverrideValue != Game.GameData.OverrideAttackValue.None)
                                {
                                    AddAttackOverrideStringEffect(effect, enemyTargetFormat, stringEffects);
                                }
                                else if (!stringEffects.IsAttackIncluded(attackValue) && !DataObject.IsNullOrEmpty(attackValue))
                                {
                                    stringEffects.MarkAttackIncluded(attackValue);
                                    attackValue.AddEffects(attackBase, enemyTargetFormat, casterCharacter, 1f, stringEffects, Game.GameData.TargetType.None, null);
                                }
                            }
                            break;
                        case Game.GameData.StatusEffectType.ApplyStatusEffectOnEvent:
                        case Game.GameData.StatusEffectType.ApplyStatusEffectOnEventWithChance:
                        case Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageDealt:
                        case Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageRecieved:
                            // Self-directed triggers list their children under the attack target
                            // wording plus the event qualifier, and widen the external target to
                            // all.
                            ListToStringEffects(formatProvider, effect.GameData.StatusEffectsValue, source, attackTargetFormat, additionalTargetQualifiers, Game.GameData.TargetType.All, stringEffects);
                            break;
                        case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyOnEvent:
                        case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyOnEventWithChance:
                        case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyByDamageDealt:
                        case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyByDamageRecieved:
                            // Enemy-directed triggers do the same under the enemy target wording.
                            ListToStringEffects(formatProvider, effect.GameData.StatusEffectsValue, source, enemyTargetFormat, additionalTargetQualifiers, Game.GameData.TargetType.All, stringEffects);
                            break;
                        default:
                            break;
                    }

                    //Transfers and links don't make sense as an affliction, don't show it in the UI
                    if (!effect.GameData.IsAffliction)
                    {
                        // Transfer children are listed against the origin's self target. Link
                        // children are not listed, and any other usage lists children under the
                        // caller's target.
                        if (effect.GameData.UseStatusEffectValueAs == Game.GameData.StatusEffectChildUsageType.Transfer)
                        {
                            // This reads formatProvider.Origin directly, so it expects an origin
                            // whenever a non-affliction transfer effect is reached.
                            ListToStringEffects (formatProvider, effect.GameData.StatusEffectsValue, source, formatProvider.Origin.GetSelfTarget(), targetQualifiers, externalTarget, stringEffects);
                        }
                        else if (effect.GameData.UseStatusEffectValueAs != Game.GameData.StatusEffectChildUsageType.Link)
                        {
                            // Trigger types already expanded above can also reach this step, so
                            // their children may be visited twice. The included marks in
                            // stringEffects keep duplicate game data out.
                            ListToStringEffects (formatProvider, effect.GameData.StatusEffectsValue, source, targetFormat, targetQualifiers, externalTarget, stringEffects);
                        }
                    }
                }
            }

            // The filters are lazy and are applied when the groups are enumerated. The trigger and
            // None types that were expanded above are dropped here unless they are afflictions or
            // have an override description.
            effects = effects.Where (NotIsDisplayOverridden).Where (effect => effect.ShowInUI (formatProvider.FormatMode, formatProvider.AdvancedMode));
            // Every effect gets the same key, externalTarget, so this yields at most one group.
            var groupByTarget = effects.GroupBy (effect => externalTarget);

            //Include strings generated from attacks above
            var wepSource = source as Game.GameData.AttackBaseGameData;
            // A weapon attack ability supplies its own defence and accuracy data. Any other
            // source, or none, is passed on as a possibly null attack.
            var wepAASource = source as Game.GameData.WeaponAttackAbilityGameData;
            foreach (var target in groupByTarget)
            {
                // Afflictions and non-afflictions become separate entries, so each entry's hostile
                // and affliction flags describe one kind.
                foreach (var group in target.GroupBy (effect => effect.GameData.IsAffliction))
                {
                    // One hostile effect makes the whole entry hostile, and the same holds for the
                    // affliction flag.
                    bool isHostile = false;
                    bool isAffliction = false;
                    foreach (var effect in group)
                    {
                        if (effect.GameData.IsHostile)
                        {
                            isHostile = true;
                        }

                        if (effect.GameData.IsAffliction)
                        {
                            isAffliction = true;
                        }
                    }

                    // Groups whose effects produce no visible text add no entry.
                    var statusEffects = ListToString (formatProvider, group);
                    if (!string.IsNullOrEmpty (statusEffects))
                    {
                        // The caller's qualifiers, not the event-extended ones, are shown in
                        // brackets after the target text.
                        var newTargetQualifiers = targetFormat.GetText (target.Key);
                        if (!string.IsNullOrEmpty (targetQualifiers))
                        {
                            newTargetQualifiers += GuiStringTable.Format (1731 /* " ({0})" */, targetQualifiers);
                        }

                        StringEffect effectFormat;
                        // Only weapon attack abilities mark their entry as the primary weapon
                        // attack.
                        if (wepAASource != null)
                        {
                            effectFormat = new StringEffect (statusEffects, wepAASource.DefendedBy, wepAASource.AfflictionsDefendedBy, wepAASource.BonusAccuracy, isHostile, isAffliction);
                            effectFormat.IsPrimaryAttackWeaponAttack = true;
                        }
                        else
                        {
                            effectFormat = new StringEffect (statusEffects, wepSource, isHostile, isAffliction);
                        }
                        // Each group adds one entry to the shared collector under its target
                        // heading.
                        StatBlockUtils.AddStringEffect (newTargetQualifiers, effectFormat, stringEffects);
                    }
                }
            }
        }

        /// <summary>
        /// Named method used as the Where predicate in ListToStringEffects.
        /// </summary>
        private static bool NotIsDisplayOverridden(IStatusEffectDisplayCommon effect)
        {
            return !IsDisplayOverridden(effect);
        }

        /// <summary>
        /// True for the trigger and None types whose stat-block text comes from expansion in
        /// ListToStringEffects rather than from their own string.
        /// </summary>
        private static bool IsDisplayOverridden(IStatusEffectDisplayCommon effect)
        {
            // Afflictions are always listed directly, whatever their type.
            if (effect.GameData.IsAffliction)
            {
                return false;
            }

            int overrideDescriptionString = effect.GameData.OverrideDescriptionStringTactical < 0 || !TacticalModeManager.IsTacticalModeEnabled
                ? effect.GameData.OverrideDescriptionString
                : effect.GameData.OverrideDescriptionStringTactical;

            // Uses the same tactical-then-standard choice as ListToStringEffects. Any chosen
            // override means the effect is listed by its own text.
            if (overrideDescriptionString >= 0)
            {
                return false;
            }

            // These types match the types expanded in the first pass, plus None.
            return effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.None
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.AttackTargetOnEvent
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.AttackEnemyOnEvent
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.AttackEnemyOnEventWithChance
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectOnEvent
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectOnEventWithChance
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyByDamageDealt
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyByDamageRecieved
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyOnEvent
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyOnEventWithChance
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageDealt
                || effect.GameData.StatusEffectType == Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageRecieved;
        }

        /// <summary>
        /// Adds a fixed line for the FullAttack and Primary overrides, under the target text for
        /// all targets. Any other override value adds nothing.
        /// </summary>
        private static void AddAttackOverrideStringEffect(IStatusEffectDisplayCommon statusEffect, FormattableTarget target, StringEffects stringEffects)
        {
            if (statusEffect.GameData.AttackOverrideValue == Game.GameData.OverrideAttackValue.FullAttack)
            {
                StatBlockUtils.AddStringEffect(target.GetText(Game.GameData.TargetType.All),
                    new StringEffect(GuiStringTable.GetText(1615 /* OverrideAttackValue.FullAttack String */), null, true), stringEffects);
            }
            else if (statusEffect.GameData.AttackOverrideValue == Game.GameData.OverrideAttackValue.Primary)
            {
                StatBlockUtils.AddStringEffect(target.GetText(Game.GameData.TargetType.All),
                    new StringEffect(GuiStringTable.GetText(1616 /* OverrideAttackValue.Primary String */), null, true), stringEffects);
            }
        }

        /// <summary>
        /// Builds a provider from the instance's origin, then formats the instance's game data
        /// rather than the instance, so the instance's own display members are not used.
        /// </summary>
        public static string GetDisplayString (StatusEffectInstance statusEffect)
        {
            return GetDisplayString (new StatusEffectFormatProvider (statusEffect.Origin), statusEffect.GameData);
        }

        /// <summary>
        /// Finds the base text in priority order: standard override, tactical override, type
        /// display string, then the trigger-specific wording. Interval and attack-filter wording is
        /// added only to the last two. An override return leaves these additions out.
        /// </summary>
        public static string GetDisplayString (
            StatusEffectFormatProvider formatProvider, IStatusEffectDisplayCommon statusEffect)
        {
            // If both overrides exist, the standard one wins unless tactical mode is on.
            if (statusEffect.GameData.OverrideDescriptionString >= 0)
            {
                if (statusEffect.GameData.OverrideDescriptionStringTactical < 0 || !TacticalModeManager.IsTacticalModeEnabled)
                {
                    string overrideDescriptionString = statusEffect.GameData.GetOverrideDescriptionString ();
                    return TextUtils.ObfuscateNumbers(StringUtility.Format(formatProvider, overrideDescriptionString, statusEffect));
                }
            }

            // Reached when there is no standard override, or when tactical mode is on with a
            // tactical override present.
            if (statusEffect.GameData.OverrideDescriptionStringTactical >= 0 && TacticalModeManager.IsTacticalModeEnabled)
            {
                string overrideDescriptionStringTactical = statusEffect.GameData.GetOverrideDescriptionStringTactical();
                return TextUtils.ObfuscateNumbers(StringUtility.Format(formatProvider, overrideDescriptionStringTactical, statusEffect));
            }

            string effectString;
            // The type data supplies the display string index and the attack-filter styles used at
            // the end.
            Game.GameData.StatusEffectTypeData typeData = StatusEffectManager.GetTypeData (statusEffect.GameData.StatusEffectType);
            // A negative index means the type has no generic display string, so the text is built
            // from the event and attack data below.
            if (typeData.DisplayString >= 0)
            {
                string displayString = StatusEffectManager.GetStatusEffectDisplayString (statusEffect.GameData.StatusEffectType);
                string wildcardDisplayString;
                // The wildcard string is used only when the type defines one and this effect uses
                // a wildcard parameter.
                if(StatusEffectManager.TryGetStatusEffectWildcardDisplayString(statusEffect.GameData.StatusEffectType, out wildcardDisplayString)
                    && statusEffect.GameData.HasWildcardParameter)
                {
                    displayString = wildcardDisplayString;
                }

                // A literal {0} marks old positional templates, which LegacyGetDisplayString
                // fills. Any other template goes through the provider's named formatting.
                if(displayString.Contains("{0}"))
                {
                    //Legacy handling to support old content
                    effectString = LegacyGetDisplayString(displayString, formatProvider, statusEffect);
                }
                else
                {
                    effectString = StringUtility.Format (formatProvider, displayString, statusEffect);
                }
            }
            else
            {
                // The else branch expects an attack value for every type that reaches it,
                // including types whose case never reads it.
                var attackValue = statusEffect.GameData.AttackValue;
                string additionalFormatCall = Game.GameData.StatusEffectManagerGameData.Instance.GetStatusEffectEventFormatString (statusEffect.GameData.EventValue);
                additionalFormatCall = StringUtility.Format (formatProvider, additionalFormatCall, "{0}", statusEffect);
                // Both target forms share the event wording, so attack text reads as the attack
                // plus when it fires.
                var attackTargetFormat = new FormattableTarget (attackValue.GetMainTargetString());
                attackTargetFormat.AdditionalFormatCall = additionalFormatCall;
                var enemyTargetFormat = new FormattableTarget (
                    StatusEffectUtility.IsEventEnemyTarget (statusEffect.GameData.EventValue) ? 3392 /* "{0} enemy" */ : 3391 /* "enemy" */);
                enemyTargetFormat.AdditionalFormatCall = additionalFormatCall;
                switch (statusEffect.GameData.StatusEffectType)
                {
                    case Game.GameData.StatusEffectType.AttackTargetOnEvent:
                        // Attack triggers describe only the attack's affected target, through the
                        // target format.
                        effectString = attackTargetFormat.GetText (attackValue.AffectedTargetType);
                        break;
                    case Game.GameData.StatusEffectType.AttackEnemyOnEvent:
                        effectString = enemyTargetFormat.GetText (attackValue.AffectedTargetType);
                        break;
                    case Game.GameData.StatusEffectType.ApplyStatusEffectOnEvent:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageDealt:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageRecieved:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToSelfByDamageTypeReceived:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyOnEvent:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyOnEventWithChance:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyByDamageDealt:
                    case Game.GameData.StatusEffectType.ApplyStatusEffectToEnemyByDamageRecieved:
                        // Apply triggers list their child effects, wrapped in the event wording
                        // when there is any.
                        effectString = FormatSubEffects (formatProvider, statusEffect.GameData, additionalFormatCall);
                        break;
                    case Game.GameData.StatusEffectType.ApplyStatusEffectOnEventWithChance:
                        // BaseValue is clamped to the 0 to 1 range before the percent is shown, so
                        // 1.5 shows as 100% and -0.2 as 0%.
                        effectString = GuiStringTable.Format (2126 /* "{0} chance to apply {1} when" */,
                            TextUtils.RatioAsPercent (Mathf.Clamp01 (statusEffect.GameData.BaseValue)), FormatSubEffects (formatProvider, statusEffect.GameData, additionalFormatCall));
                        break;
                    case Game.GameData.StatusEffectType.None:
                        // A None type with no display string renders as empty.
                        return string.Empty;
                    default:
                        effectString = "[TEMP]" + statusEffect.GameData.StatusEffectType + " " + statusEffect.CalculateValue ();
                        break;
                }
            }

            // Only tick-applied effects with an interval get the repeat wording.
            if (!DataObject.IsNullOrEmpty(statusEffect.GameData.IntervalRate) && statusEffect.GameData.ApplicationType == Game.GameData.StatusEffectApplyType.ApplyOnTick)
            {
                // Infinite effects state just the interval length. Timed ones state the expected
                // over-time value as linked text next to the interval.
                if (statusEffect.DurationType == Game.GameData.StatusEffectDurationType.Infinite)
                {
                    effectString = FormatInterval (effectString, GuiStringTable.Seconds (statusEffect.GameData.IntervalRate.Interval));
                }
                else
                {
                    // The expected value is formatted with at most one decimal place.
                    string abilityDamageKeyword = GuiStringTable.Format(2586,
                        GuiStringTable.GetText(3155), FloatUtils.ToStringObfuscate(statusEffect.GetExpectedOverTimeValue(null, formatProvider.Origin, false, null), "#0.#"));

                    string linkedDamageValue = TextTagging.CreateLinkText(TextTagging.LinkProtocol.NeutralValue, abilityDamageKeyword,
                        GuiStringTable.Seconds(statusEffect.GameData.IntervalRate.Interval));

                    effectString = FormatInterval (effectString, linkedDamageValue);
                }
            }
            // Filter wording is added only for types that use an attack filter and define a
            // display style for it. The attack filter wraps the text first, and the target filter
            // wraps that result.
            if (StatusEffectManager.DoesStatusEffectTypeUseParameter (statusEffect.GameData.StatusEffectType, Game.GameData.StatusEffectDataType.UsesAttackFilter)
                && !DataObject.IsNullOrEmpty (typeData.AttackFilterDisplayStyle))
            {
                string attackFilter = statusEffect.GameData.AttackFilter.GetDisplayString (typeData.AttackFilterDisplayStyle);
                if (!string.IsNullOrEmpty(attackFilter))
                {
                    // Each filter's style format takes the text so far as {0} and the filter
                    // description as {1}.
                    effectString = StringUtility.Format (typeData.AttackFilterDisplayStyle.GetFormatString (), effectString, attackFilter);
                }

                string attackTargetFilter = statusEffect.GameData.AttackTargetFilter.GetDisplayString (typeData.AttackTargetFilterDisplayStyle);
                if (!string.IsNullOrEmpty(attackTargetFilter))
                {
                    effectString = StringUtility.Format (typeData.AttackTargetFilterDisplayStyle.GetFormatString (), effectString, attackTargetFilter);
                }
            }

            // Collapses the extra spaces that empty format arguments can leave behind.
            effectString = StringUtility.StripExtraWhitespace(effectString);
            return effectString;
        }

        /// <summary>
        /// Converts seconds to localized text and forwards to the string overload.
        /// </summary>
        public static string FormatInterval(string effect, float seconds)
        {
            return FormatInterval(effect, GuiStringTable.Seconds(seconds));
        }

        /// <summary>
        /// Tactical mode drops the duration and shows a per-turn form instead.
        /// </summary>
        public static string FormatInterval(string effect, string duration)
        {
            if (TacticalModeManager.IsTacticalModeEnabled)
            {
                return GuiStringTable.Format (5171/* "{0} every turn" */, effect);
            }
            return GuiStringTable.Format (1419 /* "{0} every {1}" */, effect, duration);
        }

        /// <summary>
        /// Lists the effect's child effects in Default mode, reusing the caller's formatter, so no
        /// live durations or colours appear.
        /// </summary>
        public static string FormatSubEffects(StatusEffectFormatProvider formatProvider, Game.GameData.StatusEffectGameData gameData,
            string additionalFormatCall)
        {
            // With no event wording, the bare child list is returned.
            if (string.IsNullOrEmpty (additionalFormatCall))
            {
                return ListToString (new StatusEffectListFormatProvider (StatusEffectFormatMode.Default, formatEffectProvider: formatProvider), gameData.StatusEffectsValue);
            }
            // Otherwise the child list fills the {0} slot left in the event wording.
            return StringUtility.Format (additionalFormatCall, ListToString (new StatusEffectListFormatProvider (StatusEffectFormatMode.Default, formatEffectProvider: formatProvider), gameData.StatusEffectsValue));
        }
    }
}
