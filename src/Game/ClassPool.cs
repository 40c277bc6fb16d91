/*
 * Wraps a character class and a character so that the class's power pool can be shown as ability
 * tooltip content. Each tooltip call reads the character's current values. It builds a heading
 * with the class name and an effective power level. It then adds the available and maximum pool
 * points, coloured with the class's light colour.
 */
using System;

using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
    public class ClassPool : IAbilityTooltipContentLive
    {
        public readonly CharacterClassGameData CharacterClass;
        public readonly CharacterStats Character;

        public ClassPool(CharacterClassGameData characterClass, CharacterStats character)
        {
            CharacterClass = characterClass;
            Character = character;
        }

        /// <summary>
        /// The owner and advancedMode arguments are not read; every value comes from the Character
        /// and CharacterClass fields.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            String pointsString = GuiStringTable.Format(451,
                                     Character.GetClassPowerPoolPointsAvailable(CharacterClass).ToStringObfuscate(),
                                     Character.GetMaxPowerPoolPoints(CharacterClass).ToStringObfuscate());

            int classLevel = Character.GetClassPowerLevel(CharacterClass);
            int bonus = Character.GetStatusEffectPowerLevelBonuses();
            // Status-effect bonuses add to the class level, e.g. class level 4 with a bonus of 1
            // shows a power level of 5.
            int powerLevel = classLevel + bonus;

            return GuiStringTable.Format(3066, CharacterClass.GetDisplayName()) + "\n" +
                   StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3067), StatBlockUtils.StringKeyColors.Default,
                                                   new object[] {IntUtils.ToStringObfuscate(powerLevel)}) + "\n" +
                   TextTagging.CreateColorTag(CharacterClass.LightColor.Color()) + pointsString + "</color>";
        }

        public string GetName(Gender gender)
        {
            return CharacterClass.GetPowerPoolName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }
    }
}
