/*
 * Holds one stat's pieces for tooltip and inspect display: a base value or range, plus lists of
 * additive and multiplicative bonuses, each tagged with a pipeline stage and a state.
 * CalculateValue and GetString walk the same fixed order of stages, so the computed value and the
 * printed breakdown match. Only bonuses whose state is exactly Active change the number, while
 * GetString can print inactive ones, tinted and tagged, depending on the state mask it is given.
 * The static helpers accept a null breakdown and return the value they were given, so they can
 * wrap a stat calculation whether or not a breakdown is being collected. Name, description and
 * icon are resolved through the display-name and inspectable interfaces.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A base value may be set only once, through BaseValue or BaseValueRange. Bonuses are appended
    /// to the public lists, and GetString sorts those lists in place each time it runs.
    /// </summary>
    public class StatBreakdown : IInspectable, IAbilityTooltipContent, IDisplayName, IIcon
    {
        /// <summary>
        /// Each state is its own bit, so a mask can select several states at once through
        /// BonusStateHasFlag. The bit worth 1 is not used.
        /// </summary>
        [Flags]
        public enum BonusState
        {
            Active = 1 << 1,
            ConditionalFailed = 1 << 2,
            SuspendedByEffect = 1 << 3,
            SuppressedByStackingRules = 1 << 4
        }

        /// <summary>
        /// The order of the members matches the order of the multiply steps in CalculateValue and
        /// GetString.
        /// </summary>
        public enum MultiplyStage
        {
            MultiplyBaseValue,
            Multiply,
            MultiplyPostAdd,
        }

        /// <summary>
        /// The order of the members matches the order of the add steps in CalculateValue and
        /// GetString.
        /// </summary>
        public enum AdditiveStage
        {
            AddBaseValue,
            AddPreMultiply,
            Add,
            AddPostMultiply
        }

        /// <summary>
        /// Value is writable but the other fields are readonly. Because this is a struct, changing
        /// Value on an element taken from the list changes only that copy.
        /// </summary>
        public struct AdditiveBonusInfo
        {
            public float Value;
            public readonly string EffectName;
            public readonly bool IsHostile;
            public readonly BonusState State;
            public readonly AdditiveStage Stage;

            /// <summary>
            /// The shorter constructors place the bonus at the Add stage with the Active state.
            /// </summary>
            public AdditiveBonusInfo(string effectName, float value) : this(effectName, value, false, AdditiveStage.Add, BonusState.Active)
            { }

            public AdditiveBonusInfo(string effectName, float value, bool isHostile) : this(effectName, value, isHostile, AdditiveStage.Add, BonusState.Active)
            { }

            public AdditiveBonusInfo(string effectName, float value, bool isHostile, AdditiveStage stage, BonusState state)
            {
                EffectName = effectName;
                Value = value;
                IsHostile = isHostile;
                State = state;
                Stage = stage;
            }
            /// <summary>
            /// The owner supplies the format string, the number specifier and HiddenMultiplier, so
            /// this line uses the same units as the base value. Hostile entries are always wrapped
            /// in a colour tag. Friendly entries are coloured only when they are not exactly
            /// Active.
            /// </summary>
            public string GetDisplayString(StatBreakdown owner, string separator)
            {
                string format = owner.ValueFormatString;
                string specifier = owner.ValueFormatSpecifier;
                // The displayed amount is scaled the same way GetAdditiveBonus scales it, so the
                // line agrees with the computed total.
                float value = Value * owner.HiddenMultiplier;

                if (IsHostile)
                {
                    // The check is equality, not a flag test, so a mask such as Active combined
                    // with ConditionalFailed takes the inactive branch and gets a state tag.
                    if (State == BonusState.Active)
                    {
                        return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.HostileEffect)
                            + StringUtility.Format(format, TextUtils.NumberBonus(value, specifier))
                            + separator + EffectName + "</color>";
                    }
                    else
                    {
                        return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.HostileSuppressedEffect)
                            + StringUtility.Format(format, TextUtils.NumberBonus(value, specifier))
                            + separator + EffectName + GetBonusStateTag(State) + "</color>";
                    }
                }
                else
                {
                    if (State == BonusState.Active)
                    {
                        return StringUtility.Format(format, TextUtils.NumberBonus(value, specifier)) + separator + EffectName;
                    }
                    else
                    {
                        return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.SuppressedEffect)
                            + StringUtility.Format(format, TextUtils.NumberBonus(value, specifier))
                            + separator + EffectName + GetBonusStateTag(State) + "</color>";
                    }
                }
            }

            /// <summary>
            /// Sorts by the state's numeric value, so Active entries (value 2) come before any
            /// inactive ones. Combined states sort by their summed bits.
            /// </summary>
            public static int Compare(AdditiveBonusInfo a, AdditiveBonusInfo b)
            {
                return (int)a.State - (int)b.State;
            }
        }

        /// <summary>
        /// Multipliers are ratios, so "no change" is 1, not 0.
        /// </summary>
        public struct MultiplicativeBonusInfo
        {
            public float Value;
            public readonly string EffectName;
            public readonly bool IsHostile;
            public readonly BonusState State;
            public readonly MultiplyStage Stage;

            /// <summary>
            /// The shorter constructors place the bonus at the Multiply stage with the Active
            /// state.
            /// </summary>
            public MultiplicativeBonusInfo(string effectName, float value) : this(effectName, value, false, MultiplyStage.Multiply, BonusState.Active)
            { }

            public MultiplicativeBonusInfo(string effectName, float value, bool isHostile) : this(effectName, value, isHostile, MultiplyStage.Multiply, BonusState.Active)
            { }

            public MultiplicativeBonusInfo(string effectName, float value, bool isHostile, MultiplyStage stage, BonusState state)
            {
                EffectName = effectName;
                Value = value;
                IsHostile = isHostile;
                State = state;
                Stage = stage;
            }

            /// <summary>
            /// Unlike the additive version, this ignores the owner's format string and
            /// HiddenMultiplier and prints the ratio as a percent bonus.
            /// </summary>
            public string GetDisplayString(string separator = " ")
            {
                if (IsHostile)
                {
                    if (State == BonusState.Active)
                    {
                        return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.HostileEffect)
                            + TextUtils.MultiplierAsPercentBonus(Value)
                            + separator + EffectName + "</color>";
                    }
                    else
                    {
                        return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.HostileSuppressedEffect)
                            + TextUtils.MultiplierAsPercentBonus(Value)
                            + separator + EffectName + GetBonusStateTag(State) + "</color>";
                    }

                }
                else
                {
                    if (State == BonusState.Active)
                    {
                        return TextUtils.MultiplierAsPercentBonus(Value) + separator + EffectName;
                    }
                    else
                    {
                        return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.SuppressedEffect)
                            + TextUtils.MultiplierAsPercentBonus(Value)
                            + separator + EffectName + GetBonusStateTag(State) + "</color>";
                    }

                }
            }

            /// <summary>
            /// Orders by state value, so with StableSort the Active multipliers are listed first
            /// and keep their insertion order.
            /// </summary>
            public static int Compare(MultiplicativeBonusInfo a, MultiplicativeBonusInfo b)
            {
                return (int)a.State - (int)b.State;
            }
        }

        /// <summary>
        /// This list is shared by all instances and cleared on every GetBonusStateTag call. Its
        /// contents are only valid until the next call.
        /// </summary>
        static List<string> m_tempBonusStateTags = new List<string>();

        /// <summary>
        /// All of the low 16 bits are set, so this mask matches every defined state.
        /// </summary>
        public const BonusState BonusStateAny = (BonusState)0xFFFF;
        /// <summary>
        /// This is the same as BonusStateAny with the bit worth 2 (Active) cleared, so it matches
        /// only inactive states.
        /// </summary>
        public const BonusState BonusStateAnyInactive = (BonusState)0xFFFD;
        /// <summary>
        /// In normal mode, tooltips list only Active bonuses by default. Advanced mode lists every
        /// state.
        /// </summary>
        public BonusState ShowInNormalMode = BonusState.Active;
        public BonusState ShowInAdvancedMode = BonusStateAny;
        /// <summary>
        /// When set, AddMultiplicativeBonus stores the reciprocal of each incoming multiplier. For
        /// example, 1.25 is stored as 0.8.
        /// </summary>
        public bool InvertIncomingMultipliers;
        /// <summary>
        /// This scale is applied to the base value and every additive bonus, both in calculation
        /// and in display. Multipliers are not scaled.
        /// </summary>
        public float HiddenMultiplier = 1f;

        // Constructors //

        public StatBreakdown(IDisplayName displayName)
        {
            // A breakdown built this way takes its name from the given object, and GetName never
            // uses m_nameString.
            m_nameObject = displayName;
        }

        /// <summary>
        /// The chained constructors fill in defaults: the Gui table and ID -1 for the description,
        /// and an empty prefix icon.
        /// </summary>
        public StatBreakdown(StringTableType statNameTable, int statNameId = -1) : this(statNameTable, statNameId, StringTableType.Gui, -1, String.Empty)
        {
        }

        public StatBreakdown(DatabaseString statNameString) : this(statNameString.GetStringTable(), statNameString.StringID, StringTableType.Gui, -1, String.Empty)
        {
        }

        public StatBreakdown(DatabaseString statNameString, DatabaseString statDescString) : this(statNameString.GetStringTable(), statNameString.StringID, statDescString.GetStringTable(), statDescString.StringID, String.Empty)
        {
        }

        public StatBreakdown(StringTableType statNameTable, int statNameId, StringTableType statDescTable, int statDescId) : this(statNameTable, statNameId, statDescTable, statDescId, String.Empty)
        {
        }

        public StatBreakdown(StringTableType statNameTable, int statNameId, string prefixIcon) : this(statNameTable, statNameId, StringTableType.Gui, -1, prefixIcon)
        {
        }

        public StatBreakdown(DatabaseString statNameString, string prefixIcon) : this(statNameString.GetStringTable(), statNameString.StringID, StringTableType.Gui, -1, prefixIcon)
        {
        }

        public StatBreakdown(DatabaseString statNameString, DatabaseString statDescString, string prefixIcon) : this(statNameString.GetStringTable(), statNameString.StringID, statDescString.GetStringTable(), statDescString.StringID, prefixIcon)
        {
        }

        /// <summary>
        /// All constructors that take string tables end here. They set the name and description
        /// string references and the optional icon shown before the name.
        /// </summary>
        public StatBreakdown(StringTableType statNameTable, int statNameId, StringTableType statDescTable, int statDescId, string prefixIcon)
        {
            m_nameString.StringTable = statNameTable;
            m_nameString.StringID = statNameId;
            DescriptionString.StringTable = statDescTable;
            DescriptionString.StringID = statDescId;
            PrefixIcon = prefixIcon;
        }

        // Public Functions //

        public static bool BonusStateHasFlag(BonusState state, BonusState flags)
        {
            // True if the two masks share any bit. A zero mask never matches.
            return (state & flags) != 0;
        }

        /// <summary>
        /// Builds the suffix for inactive entries. It collects a text for each flag set, in a fixed
        /// order (suspended, stacking-suppressed, conditional failed), joins them with commas and
        /// wraps them in one format string. It returns empty if none of those flags is set.
        /// </summary>
        private static string GetBonusStateTag(BonusState state)
        {
            m_tempBonusStateTags.Clear();

            if (BonusStateHasFlag(state, BonusState.SuspendedByEffect))
            {
                m_tempBonusStateTags.Add(GuiStringTable.GetText(3119));
            }

            if (BonusStateHasFlag(state, BonusState.SuppressedByStackingRules))
            {
                m_tempBonusStateTags.Add(GuiStringTable.GetText(379));
            }

            if (BonusStateHasFlag(state, BonusState.ConditionalFailed))
            {
                m_tempBonusStateTags.Add(GuiStringTable.GetText(3120));
            }

            // A state of only Active, or any unlisted bit, produces no tags, so no suffix is
            // added.
            if (m_tempBonusStateTags.Count > 0)
            {
                return GuiStringTable.Format(1731, TextUtils.Join(GuiStringTable.Comma(), m_tempBonusStateTags, false, false));
            }

            return string.Empty;
        }

        /// <summary>
        /// The getter returns only the range's Min. Use BaseValueRange when the base is a true
        /// range.
        /// </summary>
        public float BaseValue
        {
            get
            {
                return m_baseValue.Min;
            }

            set
            {
                // This is an assertion only, so a second assignment still overwrites the first
                // base value.
                Debug.Assert(!m_hasBaseValue, "Multiple base values applied to breakdown");
                m_baseValue.Min = m_baseValue.Max = value;
                m_hasBaseValue = true;
            }
        }

        /// <summary>
        /// Applies the same HiddenMultiplier scale that CalculateValue puts on the base.
        /// </summary>
        public float GetBaseValue()
        {
            return this.BaseValue * this.HiddenMultiplier;
        }

        public Range1D BaseValueRange
        {
            get
            {
                return m_baseValue;
            }

            set
            {
                Debug.Assert(!m_hasBaseValue, "Multiple base values applied to breakdown");
                m_baseValue = value;
                m_hasBaseValue = true;
            }
        }

        /// <summary>
        /// Sums the active additive bonuses across all four stages, each scaled by
        /// HiddenMultiplier. It ignores stage order and multipliers, so it is not part of the
        /// computed value.
        /// </summary>
        public float TotalAdditiveBonus
        {
            get
            {
                float total = 0;
                for (int i = 0; i < AdditiveBonuses.Count; i++)
                {
                    var bonus = AdditiveBonuses[i];
                    // Only a state exactly equal to Active is counted, the same rule used by
                    // GetAdditiveBonus.
                    if (bonus.State == BonusState.Active)
                    {
                        total += this.AdditiveBonuses[i].Value * HiddenMultiplier;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// This is a stored value set by callers, kept apart from CalculateValue. Nothing in this
        /// class derives it from the bonuses.
        /// </summary>
        public float Total
        {
            get
            {
                return m_totalValue.Min;
            }

            set
            {
                m_totalValue.Min = m_totalValue.Max = value;
            }
        }

        public Range1D TotalRange
        {
            get
            {
                return m_totalValue;
            }

            set
            {
                m_totalValue = value;
            }
        }

        /// <summary>
        /// Both the template and the number specifier are replaced, so FormatValue, the base line
        /// and additive lines all switch units together.
        /// </summary>
        public void SetFormatSeconds()
        {
            ValueFormatString = GuiStringTable.GetText(211);
            ValueFormatSpecifier = "#0.0";
        }

        public void SetFormatMeters()
        {
            ValueFormatString = GuiStringTable.GetText(1533);
            ValueFormatSpecifier = "#0.#";
        }

        /// <summary>
        /// The number is formatted with ValueFormatSpecifier first, then placed into the
        /// ValueFormatString template. The default template "{0}" gives just the number.
        /// </summary>
        public string FormatValue(float value)
        {
            return StringUtility.Format(ValueFormatString, FloatUtils.ToStringObfuscate(value, ValueFormatSpecifier));
        }

        public string FormatValue(Range1D value)
        {
            return StringUtility.Format(ValueFormatString, value.ToStringObfuscate(ValueFormatSpecifier));
        }

        public string FormatBase() { return TextUtils.FormatBase(this); }

        public string GetString(string delimiter, bool includeTotal)
        {
            return GetString(delimiter, includeTotal, BonusState.Active);
        }

        /// <summary>
        /// Writes the base line, then each stage's entries in the same order as CalculateValue,
        /// while building a running total from active entries only. The validStates mask controls
        /// which entries are printed. It never affects the total, so hidden inactive entries do not
        /// change the final figure.
        /// </summary>
        public string GetString(string delimiter, bool includeTotal, BonusState validStates)
        {
            StringBuilder builder = new StringBuilder();

            // The total starts from the scaled base even when no base value was set. In that case
            // it starts from the default range, and no base line is printed.
            Range1D total = m_baseValue * this.HiddenMultiplier;

            // Without a recorded base value the breakdown starts directly with the first bonus
            // line.
            if (m_hasBaseValue)
            {
                builder.Append(this.FormatValue(m_baseValue * this.HiddenMultiplier));
                builder.Append(" ");
                // OverrideBaseValueString replaces the default table text for the base label when
                // it is non-empty.
                builder.Append(string.IsNullOrEmpty(OverrideBaseValueString) ? GuiStringTable.GetText(396) : OverrideBaseValueString);
            }

            // Sorting in place puts Active entries first within each stage, because the stage
            // loops below print in list order.
            MultiplicativeBonuses.StableSort(MultiplicativeBonusInfo.Compare);
            AdditiveBonuses.StableSort(AdditiveBonusInfo.Compare);

            // Each print step comes before the matching arithmetic step, so the lines read in the
            // same order as the value is built.
            AddAdditiveBonusStrings(AdditiveStage.AddBaseValue, delimiter, " ", validStates, builder);
            total += GetAdditiveBonus(AdditiveStage.AddBaseValue);

            AddMultiplierStrings(MultiplyStage.MultiplyBaseValue, delimiter, " ", validStates, builder);
            total *= GetMultiplier(MultiplyStage.MultiplyBaseValue);

            AddAdditiveBonusStrings(AdditiveStage.AddPreMultiply, delimiter, " ", validStates, builder);
            total += GetAdditiveBonus(AdditiveStage.AddPreMultiply);

            AddMultiplierStrings(MultiplyStage.Multiply, delimiter, " ", validStates, builder);
            total *= GetMultiplier(MultiplyStage.Multiply);

            AddAdditiveBonusStrings(AdditiveStage.Add, delimiter, " ", validStates, builder);
            total += GetAdditiveBonus(AdditiveStage.Add);

            // These checks look at stages only, not states, so an inactive entry at an earlier
            // stage still counts here.
            bool HasAddType = HasAdditiveBonusAtStage(AdditiveStage.AddBaseValue)
                           || HasMultiplierAtStage(MultiplyStage.MultiplyBaseValue)
                           || HasAdditiveBonusAtStage(AdditiveStage.AddPreMultiply)
                           || HasMultiplierAtStage(MultiplyStage.Multiply)
                           || HasAdditiveBonusAtStage(AdditiveStage.Add);

            // A subtotal line appears only when there is something to sum before the post-add
            // multipliers. For example, base 10, Add +5 and a post-add multiplier prints "= 15"
            // before the multiplier line.
            if (HasAddType && HasMultiplierAtStage(MultiplyStage.MultiplyPostAdd))
            {
                // With newline delimiters an extra break separates the subtotal from the lines
                // above it.
                if (delimiter == "\n")
                {
                    builder.AppendDelimiter(delimiter);
                }


                builder.Append(UIGlobalColor.Instance.GetColorOpenTag(PresetColor.BrownNeutral));
                builder.Append(" = ");
                builder.Append(this.FormatValue(total));
                builder.Append("</color>");
            }

            // Post-add multipliers and post-multiply additions follow the subtotal, matching the
            // last two steps of CalculateValue.
            AddMultiplierStrings(MultiplyStage.MultiplyPostAdd, delimiter, " ", validStates, builder);
            total *= GetMultiplier(MultiplyStage.MultiplyPostAdd);

            AddAdditiveBonusStrings(AdditiveStage.AddPostMultiply, delimiter, " ", validStates, builder);
            total += GetAdditiveBonus(AdditiveStage.AddPostMultiply);

            // The final line prints the running total of active entries, formatted like the base.
            if (includeTotal)
            {
                if (delimiter == "\n")
                {
                    builder.AppendDelimiter(delimiter);
                }

                builder.Append(UIGlobalColor.Instance.GetColorOpenTag(PresetColor.BrownNeutral));
                builder.Append(" = ");
                builder.Append(this.FormatValue(total));
                builder.Append("</color>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Appends a delimiter and a display string for each multiplier at this stage whose state
        /// shares a bit with validStates, in list order.
        /// </summary>
        private void AddMultiplierStrings(MultiplyStage stage, string delimiter, string separator, BonusState validStates, StringBuilder builder)
        {
            // Add multiplicative effects.
            for (int i = 0; i < MultiplicativeBonuses.Count; ++i)
            {
                var bonus = MultiplicativeBonuses[i];
                if (bonus.Stage == stage)
                {
                    // With the default Active mask, inactive entries are skipped. With
                    // BonusStateAny, every entry passes.
                    if (BonusStateHasFlag(bonus.State, validStates))
                    {
                        builder.AppendDelimiter(delimiter);
                        builder.Append(bonus.GetDisplayString(separator));
                    }
                }
            }
        }

        /// <summary>
        /// Appends each additive entry at the given stage that matches validStates, using this
        /// breakdown's formatting and HiddenMultiplier.
        /// </summary>
        private void AddAdditiveBonusStrings(AdditiveStage stage, string delimiter, string separator, BonusState validStates, StringBuilder builder)
        {
            for (int i = 0; i < AdditiveBonuses.Count; ++i)
            {
                var bonus = AdditiveBonuses[i];
                if (bonus.Stage == stage)
                {
                    if (BonusStateHasFlag(bonus.State, validStates))
                    {
                        builder.AppendDelimiter(delimiter);
                        builder.Append(bonus.GetDisplayString(this, separator));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any additive or multiplicative entry shares a bit with the mask.
        /// GetTooltipContent passes BonusStateAnyInactive to detect entries that normal mode hides.
        /// </summary>
        public bool HasEffectWithState(BonusState flag)
        {
            for (int i = 0; i < this.AdditiveBonuses.Count; i++)
            {
                if (BonusStateHasFlag(this.AdditiveBonuses[i].State, flag))
                {
                    return true;
                }
            }

            for (int i = 0; i < this.MultiplicativeBonuses.Count; i++)
            {
                if (BonusStateHasFlag(this.MultiplicativeBonuses[i].State, flag))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This matches by stage only, whatever the entry's state is.
        /// </summary>
        public bool HasMultiplierAtStage(MultiplyStage stage)
        {
            foreach (var effect in this.MultiplicativeBonuses)
            {
                if (effect.Stage == stage)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasAdditiveBonusAtStage(AdditiveStage stage)
        {
            foreach (var effect in this.AdditiveBonuses)
            {
                if (effect.Stage == stage)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This looks only at the bonus lists. A breakdown with just a base value still counts as
        /// empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (AdditiveBonuses.Count == 0) && (MultiplicativeBonuses.Count == 0);
            }
        }

        public float CalculateMinValue()
        {
            return CalculateValue().Min;
        }

        public float CalculateMaxValue()
        {
            return CalculateValue().Max;
        }

        /// <summary>
        /// Applies the stages in a fixed order. Example: base 10 with HiddenMultiplier 1,
        /// AddBaseValue +2 gives 12, a MultiplyBaseValue of 1.5 gives 18, Add +4 gives 22, and
        /// AddPostMultiply +1 gives 23, taking the other multiply stages as 1. Range arithmetic
        /// applies each step to both Min and Max.
        /// </summary>
        public Range1D CalculateValue()
        {
            Range1D value = m_baseValue * this.HiddenMultiplier;
            value += GetAdditiveBonus(AdditiveStage.AddBaseValue);
            value *= GetMultiplier(MultiplyStage.MultiplyBaseValue);
            value += GetAdditiveBonus(AdditiveStage.AddPreMultiply);
            value *= GetMultiplier(MultiplyStage.Multiply);
            value += GetAdditiveBonus(AdditiveStage.Add);
            value *= GetMultiplier(MultiplyStage.MultiplyPostAdd);
            value += GetAdditiveBonus(AdditiveStage.AddPostMultiply);
            return value;
        }

        /// <summary>
        /// Sums the active entries at one stage, then scales the sum once by HiddenMultiplier. A
        /// stage with no active entries adds 0.
        /// </summary>
        public float GetAdditiveBonus(AdditiveStage stage)
        {
            float total = 0;

            for (int i = 0; i < AdditiveBonuses.Count; i++)
            {
                var bonus = AdditiveBonuses[i];
                if (bonus.State == BonusState.Active)
                {
                    if (bonus.Stage == stage)
                        total += AdditiveBonuses[i].Value;
                }
            }

            return total * HiddenMultiplier;
        }

        /// <summary>
        /// Active multipliers at a stage are converted to steps, added together, and converted back
        /// once, rather than multiplied one by one. With no active entries the result is
        /// StepsToMultiplier(0).
        /// </summary>
        public float GetMultiplier(MultiplyStage stage)
        {
            float total = 0;

            for (int i = 0; i < MultiplicativeBonuses.Count; i++)
            {
                var bonus = MultiplicativeBonuses[i];

                if (bonus.State == BonusState.Active)
                {
                    if (bonus.Stage == stage)
                        total += Onyx.Math.MultiplierToSteps(MultiplicativeBonuses[i].Value);
                }
            }

            return Onyx.Math.StepsToMultiplier(total);
        }

        /// <summary>
        /// A zero value is dropped, so IsEmpty and the stage checks ignore bonuses that would not
        /// change anything.
        /// </summary>
        public void AddAdditiveBonus(string source, float value, bool isHostile, AdditiveStage stage, BonusState state = BonusState.Active)
        {
            if (value != 0)
            {
                AdditiveBonuses.Add(new AdditiveBonusInfo(source, value, isHostile, stage, state));
            }
        }

        /// <summary>
        /// A value of exactly 1 is dropped. This test uses the value as passed in, before any
        /// inversion.
        /// </summary>
        public void AddMultiplicativeBonus(string source, float value, bool isHostile, MultiplyStage stage, BonusState state = BonusState.Active)
        {
            if (value != 1)
            {
                // Inversion happens before storage, so display strings and GetMultiplier both see
                // the reciprocal.
                if(InvertIncomingMultipliers == true)
                {
                    value = 1 / value;
                }

                MultiplicativeBonuses.Add(new MultiplicativeBonusInfo(source, value, isHostile, stage, state));
            }
        }

        /// <summary>
        /// These static setters ignore a null breakdown and always return the value passed in, so a
        /// call can stand inside an expression.
        /// </summary>
        public static float SetBaseValue(StatBreakdown breakdown, float value)
        {
            if (breakdown != null)
                breakdown.BaseValue = value;

            return value;
        }

        public static int SetBaseValue(StatBreakdown breakdown, int value)
        {
            if (breakdown != null)
                breakdown.BaseValue = value;

            return value;
        }

        public static float SetTotalValue(StatBreakdown breakdown, float value)
        {
            if (breakdown != null)
                breakdown.Total = value;

            return value;
        }

        public static int SetTotalValue(StatBreakdown breakdown, int value)
        {
            if (breakdown != null)
                breakdown.Total = value;

            return value;
        }

        /// <summary>
        /// Each static adder places the bonus as friendly and Active, at the Add stage unless its
        /// name or a parameter says otherwise, and returns bonusValue unchanged.
        /// </summary>
        public static float AddAdditiveBonus(StatBreakdown breakdown, float bonusValue, string source)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(source, bonusValue, false, AdditiveStage.Add, BonusState.Active);
            return bonusValue;
        }

        public static float AddAdditiveBonus(StatBreakdown breakdown, float bonusValue, StringTableType sourceStringTable, int sourceStringId)
        {
            return AddAdditiveBonus(breakdown, bonusValue, sourceStringTable, sourceStringId, AdditiveStage.Add);
        }

        public static float AddAdditiveBonus(StatBreakdown breakdown, float bonusValue, StringTableType sourceStringTable, int sourceStringId, AdditiveStage stage)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(StringTableManager.GetText(sourceStringTable, sourceStringId), bonusValue, false, stage, BonusState.Active);
            return bonusValue;
        }

        public static float AddAdditiveBonus(StatBreakdown breakdown, float bonusValue, DatabaseString databaseString)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(databaseString.GetText(), bonusValue, false, AdditiveStage.Add, BonusState.Active);
            return bonusValue;
        }

        /// <summary>
        /// Hostility comes from the effect's game data and the caller supplies the state.
        /// statusEffect is read only when the breakdown is not null.
        /// </summary>
        public static float AddAdditiveBonus(StatBreakdown breakdown, float bonusValue, StatusEffectInstance statusEffect, BonusState state)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(GetStatusEffectInstanceString(statusEffect), bonusValue, statusEffect.GameData.IsHostile, AdditiveStage.Add, state);
            return bonusValue;
        }

        public static float AddAdditiveBonus(StatBreakdown breakdown, float bonusValue, IDisplayName origin)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(IDisplayNameUtilities.GetName(origin), bonusValue, false, AdditiveStage.Add, BonusState.Active);
            return bonusValue;
        }



        public static int AddAdditiveBonus(StatBreakdown breakdown, int bonusValue, string source)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(source, bonusValue, false, AdditiveStage.Add, BonusState.Active);
            return bonusValue;
        }

        public static int AddAdditiveBonus(StatBreakdown breakdown, int bonusValue, StringTableType sourceStringTable, int sourceStringId)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(StringTableManager.GetText(sourceStringTable, sourceStringId), bonusValue, false, AdditiveStage.Add, BonusState.Active);
            return bonusValue;
        }

        /// <summary>
        /// Unlike the float overload, this resolves the name through the string table and ID rather
        /// than the string's own GetText.
        /// </summary>
        public static int AddAdditiveBonus(StatBreakdown breakdown, int bonusValue, DatabaseString databaseString)
        {
            return AddAdditiveBonus(breakdown, bonusValue, databaseString.GetStringTable(), databaseString.StringID);
        }

        public static int AddAdditiveBonus(StatBreakdown breakdown, int bonusValue, StatusEffectInstance statusEffect, BonusState state)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(GetStatusEffectInstanceString(statusEffect), bonusValue, statusEffect.GameData.IsHostile, AdditiveStage.Add, state);
            return bonusValue;
        }

        public static int AddAdditiveBonus(StatBreakdown breakdown, int bonusValue, IDisplayName origin)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(IDisplayNameUtilities.GetName(origin), bonusValue, false, AdditiveStage.Add, BonusState.Active);
            return bonusValue;
        }



        public static float AddMultiplicativeBonus(StatBreakdown breakdown, float bonusValue, string source)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(source, bonusValue, false, MultiplyStage.Multiply, BonusState.Active);
            return bonusValue;
        }

        public static float AddMultiplicativeBonus(StatBreakdown breakdown, float bonusValue, StringTableType sourceStringTable, int sourceStringId)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(StringTableManager.GetText(sourceStringTable, sourceStringId), bonusValue, false, MultiplyStage.Multiply, BonusState.Active);
            return bonusValue;
        }

        /// <summary>
        /// This is the same as the table overload above, but the multiplier goes to the
        /// MultiplyPostAdd stage, after additive bonuses.
        /// </summary>
        public static float AddMultiplicativePostAddBonus(StatBreakdown breakdown, float bonusValue, StringTableType sourceStringTable, int sourceStringId)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(StringTableManager.GetText(sourceStringTable, sourceStringId), bonusValue, false, MultiplyStage.MultiplyPostAdd, BonusState.Active);
            return bonusValue;
        }

        public static float AddMultiplicativeBonus(StatBreakdown breakdown, float bonusValue, DatabaseString databaseString)
        {
            return AddMultiplicativeBonus(breakdown, bonusValue, databaseString.GetStringTable(), databaseString.StringID);
        }

        public static float AddMultiplicativeBonus(StatBreakdown breakdown, float bonusValue, StatusEffectInstance statusEffect, BonusState state)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(GetStatusEffectInstanceString(statusEffect), bonusValue, statusEffect.GameData.IsHostile, MultiplyStage.Multiply, state);
            return bonusValue;
        }

        public static float AddMultiplicativeBonus(StatBreakdown breakdown, float bonusValue, IDisplayName origin)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(IDisplayNameUtilities.GetName(origin), bonusValue, false, MultiplyStage.Multiply, BonusState.Active);
            return bonusValue;
        }

        public static float AddMultiplicativePostAddBonus(StatBreakdown breakdown, float bonusValue, IDisplayName origin)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(IDisplayNameUtilities.GetName(origin), bonusValue, false, MultiplyStage.MultiplyPostAdd, BonusState.Active);
            return bonusValue;
        }





        /// <summary>
        /// The bonus is added before MultiplyBaseValue, so base-stage multipliers scale it too.
        /// </summary>
        public static float AddBaseValueAdditiveBonus(StatBreakdown breakdown, float bonusValue, string source)
        {
            if (breakdown != null)
                breakdown.AddAdditiveBonus(source, bonusValue, false, AdditiveStage.AddBaseValue, BonusState.Active);
            return bonusValue;
        }

        /// <summary>
        /// The multiplier applies right after AddBaseValue, scaling the base and base-stage
        /// additions only.
        /// </summary>
        public static float AddBaseValueMultiplicativeBonus(StatBreakdown breakdown, float bonusValue, string source)
        {
            if (breakdown != null)
                breakdown.AddMultiplicativeBonus(source, bonusValue, false, MultiplyStage.MultiplyBaseValue, BonusState.Active);
            return bonusValue;
        }

        // Private Functions //

        private static string GetStatusEffectInstanceString(StatusEffectInstance statusEffect)
        {
            // The label starts as the effect's own name.
            string effectName = IDisplayNameUtilities.GetName(statusEffect);

            // An effect from a consumable whose ability has no attack is labelled with the bare
            // name.
            Consumable consumable = IStatusEffectOriginUtility.GetOriginOfType<Consumable>(statusEffect.Origin);

            if (consumable != null && consumable.Ability != null && consumable.Ability.Attack == null)
                return effectName;

            var originObject = statusEffect.GetStatusEffectOriginGameObjectOwner();

            // The source character's name is appended in brackets only when the origin object
            // exists and is not the effect's target. For example, "Name [Caster]".
            if (originObject != null && originObject != statusEffect.Target.GetStatusEffectTargetGameObject())
                effectName += " [" + CharacterStatsUtility.Name(originObject) + "]";

            return effectName;
        }

        // IInspectable Functions
        public string GetStatBlock(GameObject owner)
        {
            // Simple implementation for now.
            return this.GetString("\n", false, BonusStateAny);
        }

        public string GetTypeBlock()
        {
            // Simple implementation for now.
            return String.Empty;
        }

        /// <summary>
        /// The explicit description string takes priority. If it is not valid, the name object's
        /// flavour text is used when that object is inspectable; otherwise the result is empty.
        /// </summary>
        public string GetFlavorText()
        {
            if (DescriptionString.IsValidString)
            {
                return DescriptionString.GetText();
            }

            IInspectable nameObject = m_nameObject as IInspectable;

            if (nameObject != null)
            {
                return nameObject.GetFlavorText();
            }

            return String.Empty;
        }

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            // Simple implementation for now.
            return stringEffects;
        }

        // IDisplayName Functions
        public string GetName(GameData.Gender gender)
        {
            // The name object, when present, takes priority over the string-table name.
            string name = m_nameObject != null ? m_nameObject.GetName(gender) : m_nameString.GetText(gender);

            if (string.IsNullOrEmpty(NameQualifier) == false)
            {
                // The qualifier is appended through the same format string that wraps bonus state
                // tags.
                name += GuiStringTable.Format(1731, NameQualifier);
            }

            // The icon goes in front after the qualifier is added, so it leads the whole name.
            if (string.IsNullOrEmpty(PrefixIcon) == false)
            {
                name = TextTagging.CreateTintedSpriteTag(PrefixIcon) + " " + name;
            }

            return name;
        }

        // IIcon Functions
        public SpriteKey GetSpriteIcon()
        {
            // Simple implementation for now.
            return SpriteKey.Empty;
        }

        // IAbilityTooltipContent Functions
        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }

        public string GetTooltipContent(UnityEngine.GameObject owner, bool advancedMode)
        {
            // The state mask depends on the mode. By default, normal mode shows Active entries and
            // advanced mode shows all states, and both include the final total.
            string result = GetString("\n", true, (advancedMode ? this.ShowInAdvancedMode : this.ShowInNormalMode));

            // The hint is added only in normal mode and only when some entry is in an inactive
            // state that this mode may have hidden.
            if (advancedMode == false && this.HasEffectWithState(StatBreakdown.BonusStateAnyInactive))
            {
                result += "\n\n" + GuiStringTable.HoldShiftForMore();
            }

            return result;
        }

        // Private Member Data //


        IDisplayName m_nameObject;
        /// <summary>
        /// This name is used only when no name object was given to the constructor.
        /// </summary>
        DatabaseString m_nameString = new DatabaseString();
        /// <summary>
        /// Its validity decides whether GetFlavorText uses it or falls back to the name object.
        /// </summary>
        public DatabaseString DescriptionString = new DatabaseString();
        /// <summary>
        /// If this is left empty, the base line uses the default table label.
        /// </summary>
        public string OverrideBaseValueString = string.Empty;
        public string PrefixIcon = string.Empty;
        public string NameQualifier = string.Empty;
        /// <summary>
        /// Entries are appended by AddAdditiveBonus and reordered by GetString's state sort.
        /// </summary>
        public List<AdditiveBonusInfo> AdditiveBonuses = new List<AdditiveBonusInfo>(8);
        public List<MultiplicativeBonusInfo> MultiplicativeBonuses = new List<MultiplicativeBonusInfo>(4);

        /// <summary>
        /// This records that a base was assigned, for the single-assignment assertion and for
        /// printing the base line.
        /// </summary>
        bool m_hasBaseValue;
        Range1D m_baseValue;
        /// <summary>
        /// This is kept apart from m_baseValue and the bonuses. Only the Total and TotalRange
        /// accessors read or write it.
        /// </summary>
        Range1D m_totalValue;

        /// <summary>
        /// This is a composite format template with one slot for the formatted number.
        /// SetFormatSeconds and SetFormatMeters replace it together with the specifier.
        /// </summary>
        public string ValueFormatString = "{0}";
        public string ValueFormatSpecifier = "#0.#";
    }
}
