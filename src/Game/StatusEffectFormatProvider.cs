/*
 * Formats status effects into display text. When passed to string.Format, GetFormat returns this
 * struct as the ICustomFormatter, and Format handles each placeholder whose argument is a status
 * effect: it splits the format string into a name and an optional specifier, then dispatches to
 * the matching Format* method. Values are calculated against Origin, which can also make them
 * empowered. Numbers go through FormatValueHelper, the shared float formatter whose specifiers
 * select percent, duration, distance or plain bonus forms. Unknown names or specifiers throw
 * NotImplementedException, and arguments that are not status effects fall through to ordinary
 * formatting.
 */
using System;
using Game.UI;
using Game.GameData;
using Onyx;

namespace Game
{
    public struct StatusEffectFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Default format provider that will format any status effect instance.
        /// </summary>
        public static readonly StatusEffectFormatProvider Default = new StatusEffectFormatProvider(null);

        /// <summary>
        /// The source that effect values are calculated against; it is null for Default, and an
        /// empowered GenericAbility here makes formatted values empowered.
        /// </summary>
        public readonly IStatusEffectOrigin Origin;

        public StatusEffectFormatProvider(IStatusEffectOrigin origin)
        {
            Origin = origin;
        }

        /// <summary>
        /// Only ICustomFormatter is served, so composite formatting sends every placeholder through
        /// Format; returning this boxes a copy of the struct that carries the same Origin.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// A placeholder such as {0:value:percent} arrives with format "value:percent". The part
        /// before the first colon, lowercased, picks the method, and the second part becomes the
        /// specifier; "value" alone gives an empty specifier, and any third part is ignored.
        /// </summary>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg is IStatusEffectDisplayCommon statusEffect)
            {
                // format must be non-null whenever arg is a status effect, because Split is called
                // on it directly.
                var splitFormat = format.Split(':');
                var specifier = splitFormat.Length < 2 ? string.Empty : splitFormat[1];
                var specifierString = splitFormat[0].ToLowerInvariant();

                switch (specifierString)
                {
                    case "value":
                        return FormatValue(statusEffect, specifier);
                    case "extravalue":
                        return FormatExtraValue(statusEffect, specifier);
                    case "damagetype":
                        return FormatDamageType(statusEffect, specifier);
                    case "keyword":
                        return FormatKeyword(statusEffect, specifier);
                    case "race":
                        return FormatRace(statusEffect, specifier);
                    case "equippable":
                        return FormatEquippable(statusEffect, specifier);
                    case "afflictiontype":
                        return FormatAfflictionType(statusEffect, specifier);
                    case "class":
                        return FormatClass(statusEffect, specifier);
                    case "weapontype":
                        return FormatWeaponType(statusEffect, specifier);
                    case "skill":
                        return FormatSkill(statusEffect, specifier);
                    case "statuseffects":
                        return FormatStatusEffects(statusEffect, specifier);
                    case "triggervalue":
                        return FormatTriggerValue(statusEffect, specifier);
                    case "triggercount":
                        return FormatTriggerCount(statusEffect, specifier);
                    case "interval":
                        return FormatInterval(statusEffect, specifier);
                }
                
                // A name that matches no case throws, so an unsupported name surfaces as an
                // exception instead of producing text.
                throw new NotImplementedException("Unsupported status effect format parameter '" + splitFormat[0] + "'");
            }

            return HandleOtherFormats(format, arg);
        }

        
        public string FormatValue(IStatusEffectDisplayCommon statusEffect)
        {
            return FormatValue(statusEffect, string.Empty);
        }
        /// <summary>
        /// CalculateValue both returns the total and fills the StatBreakdown with its parts;
        /// FormatBase then renders that breakdown, passing each number through FormatValueHelper
        /// with the same specifier.
        /// </summary>
        public string FormatValue(IStatusEffectDisplayCommon statusEffect, string specifier)
        {
            var breakdown = new StatBreakdown(StringTableType.Gui);
            // The value counts as empowered if either the live instance or the originating
            // GenericAbility is empowered; game data without an instance depends on the origin
            // alone.
            var empowered = statusEffect is StatusEffectInstance instance && instance.Empowered
                            || Origin is GenericAbility && ((GenericAbility) Origin).Empowered;

            // Only live instances carry a shape adjustment; every other display uses the neutral
            // multiplier 1.
            var sizeShapeModifier = statusEffect is StatusEffectInstance inst ? inst.ShapeAdjust : 1.0f;

            breakdown.Total = statusEffect.CalculateValue(Origin, null, empowered, sizeShapeModifier, breakdown);

            return TextUtils.FormatBase(breakdown,
                value => FormatValueHelper(value, specifier));
        }
        
        /// <summary>
        /// ExtraValue is formatted directly, with no breakdown and no Origin involved.
        /// </summary>
        public string FormatExtraValue(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            return FormatValueHelper(statusEffect.ExtraValue, specifier);
        }
        /// <summary>
        /// A leading '-' negates the value before formatting, so "-percent" with 0.25 passes -0.25
        /// to RatioAsPercent. The rest of the text is matched against the specifiers below, and a
        /// bare "-" leaves an empty specifier that gives a negated plain number.
        /// </summary>
        public static string FormatValueHelper(float value, string specifier = "")
        {
            float formatMultiplier = 1f;
            if (specifier.Length > 0 && specifier[0] == '-')
            {
                formatMultiplier = -1f;
                specifier = specifier.Substring(1);
            }

            if (specifier.EqualOrdinal("percent", true))
            {
                return TextUtils.RatioAsPercent(formatMultiplier * value);
            }

            // Treats the value as an increase over 1: a value of 0.2 becomes the multiplier 1.2
            // before MultiplierAsPercentBonus.
            if (specifier.EqualOrdinal("bonuspercentbonus", true))
            {
                return TextUtils.MultiplierAsPercentBonus(1f + formatMultiplier* value);
            }

            if (specifier.EqualOrdinal("percentbonus", true))
            {
                return TextUtils.MultiplierAsPercentBonus(formatMultiplier* value);
            }

            // Shows the reciprocal as a multiplier; for example, 0.8 becomes 1.25.
            if (specifier.EqualOrdinal("invertpercentbonus", true))
            {
                return TextUtils.MultiplierAsPercentBonus(1f / (formatMultiplier* value));
            }

            if (specifier.EqualOrdinal("straight", true))
            {
                return GuiStringTable.Obfuscate(formatMultiplier* value, "#0.#");
            }

            // The un-negated value goes as the second argument, so a leading '-' changes only the
            // first argument.
            if (specifier.EqualOrdinal("duration", true))
            {
                return GuiStringTable.CombatTime(formatMultiplier* value, value);
            }

            if (specifier.EqualOrdinal("durationbonus", true))
            {
                return GuiStringTable.Format(211, TextUtils.NumberBonus(formatMultiplier* value));
            }

            // Converts a time into whole rounds of TacticalModeManager.EffectTimePerRound. A
            // nonzero time that rounds to zero is raised to one round with the original sign, so a
            // short effect never shows as zero rounds.
            if (specifier.EqualOrdinal("durationbonusturnbased", true))
            {
                var oldValue = value;
                value = UnityEngine.Mathf.RoundToInt(value / TacticalModeManager.EffectTimePerRound);
                if (value == 0f && oldValue != 0f)
                {
                    value = UnityEngine.Mathf.Sign(oldValue);
                }
                // The count used for the plural choice is the rounded one, taken before any '-'
                // negation is applied.
                int roundFormat = TextUtils.SwitchPlural(3797, 3798, (int)value);
                return GuiStringTable.Format(roundFormat, TextUtils.NumberBonus(formatMultiplier* value));
            }

            if (specifier.EqualOrdinal("distance", true))
            {
                return GuiStringTable.Format(1533, GuiStringTable.Obfuscate(formatMultiplier* value, "#0.#"));
            }
             
            if (specifier.EqualOrdinal("distancebonus", true))
            {
                return GuiStringTable.Format(1533, TextUtils.NumberBonus(formatMultiplier* value, "#0.#"));
            }

            // Computed the same way as bonuspercentbonus, as 1 plus the value.
            if (specifier.EqualOrdinal("damageproc", true))
            {
                return TextUtils.MultiplierAsPercentBonus(1f + formatMultiplier * value);
            }

            // An empty specifier gives NumberBonus output with the "#0.#" pattern.
            if (String.IsNullOrEmpty(specifier))
            {
                return TextUtils.NumberBonus(formatMultiplier * value, "#0.#");
            }

            // Any other specifier text, including a misspelled one, throws here.
            throw new NotImplementedException("StatusEffectFormatProvider: float value specifier: '" + specifier + "'.");
        }

        public string FormatDamageType(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                return GuiStringTable.GetDamageTypeString(statusEffect.GameData.DamageTypeValue);
            }

            throw new NotImplementedException("StatusEffectFormatProvider: DamageType specifier: '"+specifier+"'.");
        }
        
        public string FormatKeyword(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                // A keyword that is null or empty yields an empty string instead of calling
                // GetName.
                return statusEffect.GameData.KeywordValue.IsNullOrEmpty() ? string.Empty : statusEffect.GameData.KeywordValue.GetName();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Keyword specifier: '"+specifier+"'.");
        }
        
        public string FormatRace(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (specifier.EqualOrdinal("plural", true))
            {
                // RaceValue is resolved through CustomGameDataLookup; the "plural" specifier asks
                // for the plural display name.
                return CustomGameDataLookup.GetRace(statusEffect.GameData.RaceValue).GetDisplayNamePlural();
            }

            if (String.IsNullOrEmpty(specifier))
            {
                return CustomGameDataLookup.GetRace(statusEffect.GameData.RaceValue).GetDisplayName();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Race specifier: '"+specifier+"'.");
        }
        
        public string FormatEquippable(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                // Wraps the item's display name in a GameData link keyed by the item's ID.
                return TextTagging.CreateLinkText(TextTagging.LinkProtocol.GameData, statusEffect.GameData.ItemValue.ID.ToString(), statusEffect.GameData.ItemValue.GetDisplayName());
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Equippable specifier: '"+specifier+"'.");
        }
        
        public string FormatAfflictionType(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                return statusEffect.GameData.AfflictionTypeValue.GetDisplayName();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: AfflictionType specifier: '"+specifier+"'.");
        }
        
        public string FormatClass(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            // The "pool" specifier gives the class's power pool name instead of the class name.
            if (specifier.EqualOrdinal("pool", true))
            {
                return statusEffect.GameData.ClassValue.GetPowerPoolName();
            }
            if (String.IsNullOrEmpty(specifier))
            {
                return statusEffect.GameData.ClassValue.GetDisplayName();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Class specifier: '"+specifier+"'.");
        }
        
        public string FormatWeaponType(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                return CustomGameDataLookup.GetWeaponTypeGameDataObject(statusEffect.GameData.WeaponTypeValue).GetDisplayName();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: WeaponType specifier: '"+specifier+"'.");
        }
        
        public string FormatSkill(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                return statusEffect.GameData.SkillValue.GetDisplayName();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Skill specifier: '"+specifier+"'.");
        }
        
        public string FormatStatusEffects(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                // Passes this provider along so the listed effects are formatted with the same
                // Origin.
                return statusEffect.GameData.GetStatusEffectsValueString(this);
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Status Effect specifier: '"+specifier+"'.");
        }

        public string FormatTriggerValue(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            // Formats the trigger adjustment amount through FormatValueHelper, so it accepts every
            // specifier that helper does.
            return FormatValueHelper(statusEffect.GameData.TriggerAdjustment.ValueAdjustment, specifier);
        }

        public string FormatTriggerCount(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                return statusEffect.GameData.TriggerAdjustment.MaxTriggerCount.ToStringObfuscate();
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Status Effect specifier: '"+specifier+"'.");
        }



        public string FormatInterval(IStatusEffectDisplayCommon statusEffect, string specifier = "")
        {
            if (String.IsNullOrEmpty(specifier))
            {
                // Empowerment is decided as in FormatValue and feeds only the expected over-time
                // total below.
                bool empowered = statusEffect is StatusEffectInstance effInst && effInst.Empowered || Origin is GenericAbility genAbility && genAbility.Empowered;

                // In tactical mode, an effect that does not always tick in real time shows a fixed
                // text instead of a seconds interval.
                if (TacticalModeManager.IsTacticalModeEnabled && !statusEffect.GameData.AlwaysTickInRealTime)
                {
                    return GuiStringTable.GetText(4031);
                }

                // Infinite effects show only the interval, with no expected total.
                if (statusEffect.DurationType == GameData.StatusEffectDurationType.Infinite)
                {
                    return GuiStringTable.Seconds(statusEffect.EffectiveIntervalRate);
                }
                
                // For finite effects, the expected over-time value, with the "#0.#" pattern, goes
                // into a formatted string that becomes the payload of a NeutralValue link whose
                // visible text is the interval in seconds.
                var tempText = GuiStringTable.Format(2586,
                    GuiStringTable.GetText(3155),
                    GuiStringTable.Obfuscate(statusEffect.GetExpectedOverTimeValue(null, Origin, empowered), "#0.#"));
                
                return TextTagging.CreateLinkText(TextTagging.LinkProtocol.NeutralValue, tempText, GuiStringTable.Seconds(statusEffect.EffectiveIntervalRate));            
            }

            throw new NotImplementedException("StatusEffectFormatProvider: Status Effect specifier: '"+specifier+"'.");
        }

        string GetAfflictionNames(IStatusEffectDisplayCommon statusEffect)
        {
            var instance = statusEffect as StatusEffectInstance;
            // Returns empty unless the effect is a live instance whose affliction is typed.
            return instance == null || !instance.IsTypedAffliction? string.Empty : instance.AfflictionComponent.GetDisplayName();
        }

        /// <summary>
        /// Non-status arguments keep normal formatting: IFormattable values get the whole format
        /// string with the current culture, other objects use ToString, and null becomes an empty
        /// string.
        /// </summary>
        string HandleOtherFormats(string format, object arg)
        {
            if (arg is IFormattable formattable)
            {
                return formattable.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            }

            if (arg != null)
            {
                return arg.ToString();
            }

            return String.Empty;
        }
    }
}
