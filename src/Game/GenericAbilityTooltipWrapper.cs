/*
 * Wraps a GenericAbility so it can serve as IAbilityTooltipContentLive with a fixed
 * StatusEffectFormatMode. Name and icon are passed straight through, and the tooltip text comes
 * from GetTooltipContentHelper using the stored mode.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// This wrapper class lets us specify the StatusEffectFormatMode so that MP items can use
    /// the built-in tooltip generation for status effects.
    /// </summary>
    public class GenericAbilityTooltipWrapper : IAbilityTooltipContentLive
    {
        public readonly GenericAbility Ability;
        /// <summary>
        /// Set once at construction and passed on every tooltip request; both fields are readonly,
        /// so a different mode needs a new wrapper.
        /// </summary>
        public readonly StatusEffectFormatMode Mode;

        public GenericAbilityTooltipWrapper(GenericAbility ability, StatusEffectFormatMode mode)
        {
            Ability = ability;
            Mode = mode;
        }

        public string GetName(GameData.Gender gender)
        {
            return Ability.GetName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            return Ability.GetSpriteIcon();
        }


        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return Ability.GetTooltipContentHelper(owner, Mode, advancedMode);
        }
    }
}
