/*
 * Bundles the settings used when formatting lists of status effects: display mode, origin, an
 * advanced-mode flag and the StatusEffectFormatProvider for single effects. It also renders
 * durations according to the mode.
 */
using System;
using Onyx;
using Game.GameData;


namespace Game
{
    public struct StatusEffectListFormatProvider
    {
        public readonly bool AdvancedMode;
        public readonly StatusEffectFormatMode FormatMode;
        public readonly StatusEffectFormatProvider EffectFormatProvider;
        public IStatusEffectOriginLite Origin;

        /// <summary>
        /// The origin is cast to IStatusEffectOrigin for the effect provider, so an origin that is
        /// only an IStatusEffectOriginLite leaves that provider with a null Origin while this
        /// struct keeps the origin.
        /// </summary>
        public StatusEffectListFormatProvider(StatusEffectFormatMode formatMode, IStatusEffectOriginLite origin) : this(formatMode, origin, new StatusEffectFormatProvider(origin as IStatusEffectOrigin))
        {
        }

        public StatusEffectListFormatProvider(StatusEffectFormatMode formatMode, StatusEffectFormatProvider formatEffectProvider) : this(formatMode, formatEffectProvider.Origin, formatEffectProvider)
        {
        }

        /// <summary>
        /// Both three-argument constructors end here and so always turn AdvancedMode on; only the
        /// four-argument constructor lets the caller choose.
        /// </summary>
        public StatusEffectListFormatProvider(StatusEffectFormatMode formatMode, IStatusEffectOriginLite origin, StatusEffectFormatProvider effectProvider)
        {
            AdvancedMode = true;
            FormatMode = formatMode;
            Origin = origin;
            EffectFormatProvider = effectProvider;
        }

        public StatusEffectListFormatProvider(StatusEffectFormatMode formatMode, IStatusEffectOriginLite origin, bool advancedMode, StatusEffectFormatProvider effectProvider)
        {
            AdvancedMode = advancedMode;
            FormatMode = formatMode;
            Origin = origin;
            EffectFormatProvider = effectProvider;
        }

        public string FormatDuration(float applied, float adjusted)
        {
            string value = GuiStringTable.CombatTime(adjusted, applied);
            // Only the inspect window shows an adjustment, and only when the duration changed: it
            // pairs the adjusted time with the applied time under a link protocol chosen by
            // comparing the two.
            if (adjusted != applied && FormatMode == StatusEffectFormatMode.InspectWindow)
            {
                value = StatBlockUtils.FormatBase(value, GuiStringTable.CombatTime(applied, applied), StatBlockUtils.GetAdjustedValueLinkProtocol(applied, adjusted, false));
            }
            return value;
        }
        
        public string FormatDuration(StatBreakdown breakdown)
        {
            if (FormatMode == StatusEffectFormatMode.InspectWindow)
            {
                // The inspect window renders the whole breakdown; other modes show the total with
                // its base value.
                return TextUtils.FormatBase(breakdown, new Func<float, string>(GuiStringTable.CombatTime));
            }
            return GuiStringTable.CombatTime(breakdown.Total, breakdown.GetBaseValue());
        } 
    }
}
