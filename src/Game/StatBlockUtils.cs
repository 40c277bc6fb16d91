/*
 * Builds the rich-text pieces of a stat block. Shared FormattableTarget presets and colour tags
 * supply target labels and property styling. AddStringEffect, RemoveStringEffect and
 * ClearStringEffect maintain a StringEffects collection keyed by target label. StringEffects then
 * renders that collection one line per target, grouping effects that compare equal and appending
 * the defense they are checked against. GetAdjustedValueLinkProtocol classifies a modified number
 * as buff, debuff or neutral for link markup.
 */
namespace Game
{
    using Game.GameData;
    using Onyx;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    public static class StatBlockUtils
    {
        /// <summary>
        /// Shared presets, so every caller sees the same instance, including its mutable
        /// ExtraFormatParameter and AdditionalFormatCall fields.
        /// </summary>
        public static readonly FormattableTarget GENERAL_TARGET = new FormattableTarget(0x63b, 0x640);
        public static readonly FormattableTarget JUMP_TARGETS = new FormattableTarget(0x64d, 0x648);
        public static readonly FormattableTarget TARGET_ANIMALCOMPANION = new FormattableTarget(0x838);
        public static readonly FormattableTarget AOE_TARGET = new FormattableTarget(0x646, 0x643);
        public static readonly FormattableTarget BEAM_TARGET = new FormattableTarget(0x666, 0x667);
        public static readonly FormattableTarget HAZARD_TARGET = new FormattableTarget(0x635);
        public static readonly FormattableTarget AURA_TARGET = new FormattableTarget(0x652, 0x651);
        public static readonly FormattableTarget TARGET_SELF = new FormattableTarget(0x649);
        public static readonly FormattableTarget TARGET_PARTY = new FormattableTarget(760);
        public static readonly FormattableTarget TARGET_CASTER = new FormattableTarget(0x64b);
        /// <summary>
        /// Same IDs as AURA_TARGET, but layered with TargetType.Friendly.
        /// </summary>
        public static readonly FormattableTarget TARGET_FRIENDLY_AURA = new FormattableTarget(0x652, 0x651, TargetType.Friendly);
        public static readonly Color StringKeyLightColor = new Color(0.68f, 0.68f, 0.68f);
        public static readonly Color StringKeyDarkColor = new Color(0f, 0f, 0f);
        /// <summary>
        /// The open tags put bold outside the colour tag, which is why PropertyCloseTag closes the
        /// colour first and bold second.
        /// </summary>
        public static readonly string PropertyOpenTagLight = ("<b>" + TextTagging.CreateColorTag(StringKeyLightColor));
        public static readonly string PropertyOpenTagDark = ("<b>" + TextTagging.CreateColorTag(StringKeyDarkColor));
        public static readonly string PropertyCloseTag = "</color></b>";

        /// <summary>
        /// Null collections are ignored. The list for a target is created on first use, and
        /// duplicate effects are kept.
        /// </summary>
        public static void AddStringEffect(string target, StringEffect effect, StringEffects stringEffects)
        {
            if (stringEffects != null)
            {
                if (!stringEffects.Effects.ContainsKey(target))
                {
                    stringEffects[target] = new List<StringEffect>();
                }
                stringEffects[target].Add(effect);
            }
        }

        /// <summary>
        /// List.Remove drops only the first entry that is equal under StringEffect.Equals, which
        /// ignores the Effect text. An emptied list stays under its key.
        /// </summary>
        public static void RemoveStringEffect(string target, StringEffect effect, StringEffects stringEffects)
        {
            if (stringEffects != null)
            {
                if (stringEffects.Effects.ContainsKey(target))
                {
                    stringEffects[target].Remove(effect);
                }
            }
        }

        /// <summary>
        /// Swaps in an empty list but keeps the key, so Count still includes this target; missing
        /// keys stay absent.
        /// </summary>
        public static void ClearStringEffect(string target, StringEffects stringEffects)
        {
            if (stringEffects != null)
            {
                if (stringEffects.Effects.ContainsKey(target))
                {
                    stringEffects[target] = new List<StringEffect>();
                }
            }
        }

        public static string FormatPropertyWC(string propName, StringKeyColors color, params object[] pms)
        {
            // Passing the literal "{0}" keeps a placeholder in the resulting pattern, so
            // FormatExceptParams can still insert pms into it along with the colour tags.
            string fstring = GuiStringTable.Format(0xa1a, new object[] { propName, "{0}" });
            return TextTagging.FormatExceptParams(fstring, GetOpenTagColored(color), PropertyCloseTag, pms);
        }

        public static string FormatPropertyAlone(string propName, StringKeyColors color) => 
            TextTagging.FormatExceptParams(propName, GetOpenTagColored(color), PropertyCloseTag, new object[0]);

        public static string FormatWC(string fstring, StringKeyColors color, params object[] pms) => 
            TextTagging.FormatExceptParams(fstring, GetOpenTagColored(color), PropertyCloseTag, pms);

        /// <summary>
        /// Dark picks the dark tag; Default, Light, Indent and any other value get the light tag.
        /// </summary>
        public static string GetOpenTagColored(StringKeyColors color)
        {
            string propertyOpenTagLight;
            switch (color)
            {
                case StringKeyColors.Dark:
                {
                    propertyOpenTagLight = PropertyOpenTagDark;
                    break;
                }
                case StringKeyColors.Default:
                case StringKeyColors.Light:
                {
                    propertyOpenTagLight = PropertyOpenTagLight;
                    break;
                }
                default:
                {
                    propertyOpenTagLight = PropertyOpenTagLight;
                    break;
                }
            }
            return propertyOpenTagLight;
        }

        public static string FormatBase(string text, string tooltip, TextTagging.LinkProtocol protocol) => 
            TextTagging.CreateLinkText(protocol, tooltip, text);

        /// <summary>
        /// Compares magnitudes, so sign is ignored. Base 10 to 12 is a buff, 10 to 8 is a debuff,
        /// and -5 to -8 is a buff. 5 to -5 is also a buff because the magnitudes tie. lessIsBetter
        /// swaps buff and debuff, and only exact equality is neutral.
        /// </summary>
        public static TextTagging.LinkProtocol GetAdjustedValueLinkProtocol(float baseValue, float adjustedValue, bool lessIsBetter = false)
        {
            if (baseValue == adjustedValue)
            {
                return TextTagging.LinkProtocol.NeutralValue;
            }
            if (Mathf.Abs(adjustedValue) >= Mathf.Abs(baseValue))
            {
                if (!lessIsBetter)
                {
                    return TextTagging.LinkProtocol.BuffValue;
                }
                return TextTagging.LinkProtocol.DebuffValue;
            }
            if (!lessIsBetter)
            {
                return TextTagging.LinkProtocol.DebuffValue;
            }
            return TextTagging.LinkProtocol.BuffValue;
        }

        /// <summary>
        /// Uses no indent and a newline as the delimiter.
        /// </summary>
        public static string StringEffects(global::Game.StringEffects stringEffects, bool targets) => 
            StringEffects(stringEffects, targets, string.Empty, "\n");

        public static string StringEffects(global::Game.StringEffects stringEffects, bool targets, string indent, string delimit)
        {
            StringBuilder sb = new StringBuilder();
            if (stringEffects.Count > 0)
            {
                foreach (KeyValuePair<string, List<StringEffect>> pair in stringEffects.Effects)
                {
                    List<StringEffect> source = pair.Value;
                    // Groups by StringEffect's equality (same attack, hostility, post-format and
                    // resolved defense), so effects that differ only in text share a group and are
                    // joined into one phrase.
                    IEnumerable<IGrouping<StringEffect, StringEffect>> attackGroups = from ae in source group ae by ae;
                    // Effects under a named target are joined by commas; untargeted ones go on
                    // separate indented lines.
                    string comma = !string.IsNullOrEmpty(pair.Key) ? GuiStringTable.Comma() : (delimit + indent);
                    if (attackGroups.Any<IGrouping<StringEffect, StringEffect>>())
                    {
                        sb.Append(indent);
                        if (targets && !string.IsNullOrEmpty(pair.Key))
                        {
                            string targetLabel = pair.Key;
                            // Applies when the collection has one target and that target is the
                            // string-table text with the same ID as GENERAL_TARGET's standalone.
                            // If the lead effect is tied to an attack, the label is replaced by
                            // another table entry.
                            if (((stringEffects.Count == 1) && (targetLabel == GuiStringTable.GetText(0x63b))) && pair.Value.Any<StringEffect>())
                            {
                                StringEffect leadEffect = pair.Value.First<StringEffect>();
                                if (leadEffect.Attack != null)
                                {
                                    targetLabel = GuiStringTable.GetText(0x1ac);
                                }
                            }
                            sb.Append(TextTagging.ColorizeText(targetLabel + ": ", StringKeyLightColor));
                        }
                    }
                    bool hasPrevious = false;
                    foreach (IGrouping<StringEffect, StringEffect> group in attackGroups)
                    {
                        StringEffect key = group.Key;
                        StringBuilder groupBuilder = new StringBuilder();
                        AttackBaseGameData attackData;
                        // The group's first effect decides the attack data and whether the group
                        // is read as primary or secondary. The group counts as hostile if any
                        // member is hostile.
                        StringEffect firstEffect = group.First<StringEffect>();
                        attackData = firstEffect.Attack;
                        bool primary;
                        StringEffect firstForSecondary = group.First<StringEffect>();
                        primary = !firstForSecondary.ConsiderSecondary;
                        bool hostile = group.Any<StringEffect>(effect => effect.Hostile);
                        string effectText = TextUtils.FuncJoin<StringEffect>(ae => ae.ToString(), group, comma);
                        DefenseType defenseType = DefenseType.None;
                        // Defense is chosen in this order: the explicit override for the matching
                        // primary or secondary role, then, for hostile groups, the attack's
                        // DefendedBy or AfflictionsDefendedBy.
                        if (primary && (key.OverrideDefenseType != DefenseType.None))
                        {
                            defenseType = key.OverrideDefenseType;
                        }
                        else if (!primary && (key.OverrideAfflictionDefenseType != DefenseType.None))
                        {
                            defenseType = key.OverrideAfflictionDefenseType;
                        }
                        else if (hostile && !DataObject.IsNullOrEmpty(attackData))
                        {
                            DefenseType attackDefense = primary ? attackData.DefendedBy : attackData.AfflictionsDefendedBy;
                            if (attackDefense != DefenseType.None)
                            {
                                defenseType = attackDefense;
                            }
                        }
                        if (defenseType != DefenseType.None)
                        {
                            string text = GuiStringTable.GetText(0x171);
                            if (hostile)
                            {
                                // The attack's accuracy bonus takes precedence over the effect's
                                // own; a zero bonus adds nothing.
                                if ((attackData != null) && (attackData.AccuracyBonus != 0f))
                                {
                                    text = text + GuiStringTable.Format(0x6c3, new object[] { TextUtils.NumberBonus(attackData.AccuracyBonus) });
                                }
                                else if (key.AccuracyBonus != 0f)
                                {
                                    text = text + GuiStringTable.Format(0x6c3, new object[] { TextUtils.NumberBonus(key.AccuracyBonus) });
                                }
                            }
                            effectText = effectText + " | " + GuiStringTable.Format(0x645, new object[] { text, GuiStringTable.GetDefenseTypeString(defenseType) });
                        }
                        // "{0}" is the constructor default and means no post-format.
                        if (key.EffectPostFormat != "{0}")
                        {
                            effectText = StringUtility.Format(key.EffectPostFormat, new object[] { effectText });
                        }
                        groupBuilder.Append(effectText);
                        string groupText = groupBuilder.ToString();
                        // Beam and pulsed AOE attacks tick, so the text is wrapped with their
                        // interval in seconds, formatted with the pattern #0.0.
                        if (key.Attack is AttackBeamGameData)
                        {
                            groupText = StatusEffectTextUtility.FormatInterval(groupText, GuiStringTable.Seconds((key.Attack as AttackBeamGameData).GetIntervalRate(), "#0.0"));
                        }
                        else if (key.Attack is AttackPulsedAOEGameData)
                        {
                            groupText = StatusEffectTextUtility.FormatInterval(groupText, GuiStringTable.Seconds((key.Attack as AttackPulsedAOEGameData).GetIntervalRate(), "#0.0"));
                        }
                        bool onNewLine = false;
                        // A defended secondary part under a defended primary attack is wrapped in
                        // its own table pattern and placed on a new line instead of after a comma.
                        if ((!primary && (defenseType != DefenseType.None)) && key.IsPrimaryAttackDefended)
                        {
                            onNewLine = true;
                            groupText = GuiStringTable.Format(0x90b, new object[] { groupText });
                        }
                        if (hasPrevious)
                        {
                            if (onNewLine)
                            {
                                sb.AppendLine();
                            }
                            else
                            {
                                sb.Append(GuiStringTable.Comma());
                            }
                        }
                        sb.Append(groupText);
                        // A GroupBy group always has at least one member, so every group after the
                        // first gets a separator.
                        hasPrevious = group.Any<StringEffect>();
                    }
                    // Each target ends its line. TrimEnd with an empty array below strips trailing
                    // whitespace, including the final newline.
                    sb.AppendLine();
                }
            }
            return sb.ToString().TrimEnd(new char[0]);
        }

        /// <summary>
        /// Indent has no branch of its own in GetOpenTagColored.
        /// </summary>
        public enum StringKeyColors
        {
            Default,
            Light,
            Dark,
            Indent
        }
    }
}
