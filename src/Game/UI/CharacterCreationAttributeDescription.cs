/*
 * Adapts an attribute and the character being created into an inspectable item, so the inspect
 * window can show the attribute's name, icon and description. Its stat block starts with an
 * optional class recommendation line and then gives the attribute's total score with that score's
 * effects.
 */
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public struct CharacterCreationAttributeDescription : IInspectable, IDisplayName, IIcon
    {
        public readonly AttributeGameData Attribute;
        public readonly CharacterCreationCharacter Character;

        public CharacterCreationAttributeDescription(AttributeGameData attribute, CharacterCreationCharacter character)
        {
            Attribute = attribute;
            Character = character;
        }

        public string GetFlavorText()
        {
            return Attribute.GetDescription();
        }
        
        public string GetName(Gender gender)
        {
            return Attribute.GetName(gender);
        }
        
        public SpriteKey GetSpriteIcon()
        {
            return Attribute.GetSpriteIcon();
        }

        public string GetStatBlock(GameObject owner)
        {
            StringBuilder builder = new StringBuilder();

            // The recommendation note appears only when the expert option is off. Gold uses string
            // 1726 and Silver uses 1727, each filled with the class title in current-culture upper
            // case and followed by a blank line; any other level adds nothing.
            if (!GameState.Option.Expert)
            {
                AttributeRecommendationLevel recommendationLevel = UICharacterCreationAttributeRecommendation.GetRecommendationLevel(Character, (AttributeType)Attribute);
                if (recommendationLevel == AttributeRecommendationLevel.Gold)
                {
                    builder.AppendGuiFormatLine(1726, GuiStringTable.GetText(IHasCharacterClassesUtility.GetClassTitleStringID(Character), (Gender)Character.Gender).ToUpper(TextUtils.CurrentCulture));
                    builder.AppendLine();
                }
                else if (recommendationLevel == AttributeRecommendationLevel.Silver)
                {
                    builder.AppendGuiFormatLine(1727, GuiStringTable.GetText(IHasCharacterClassesUtility.GetClassTitleStringID(Character), (Gender)Character.Gender).ToUpper(TextUtils.CurrentCulture));
                    builder.AppendLine();
                }
            }

            int attributeBonus = CharacterStatsUtility.GetAttributeAdjustmentFromRace(Character.Race, (AttributeType)Attribute);
            int attributeBonus2 = Character.Culture.GetAttributeBonus((AttributeType)Attribute);
            // The total is the base stat indexed by the attribute type, plus the race adjustment,
            // plus the culture bonus. For example, base 10 with race +1 and culture -1 gives 10,
            // and the effects text is computed from that total.
            int score = Character.BaseStats[(int)Attribute.Type] + attributeBonus + attributeBonus2;
            builder.AppendGuiFormat(2586, Attribute.GetDisplayName() + " " + score.ToStringLocal(), Attribute.GetEffectsString(score));

            return builder.ToString().Trim();
        }

        /// <summary>
        /// No string effects are added; the input is returned unchanged.
        /// </summary>
        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        public string GetTypeBlock()
        {
            return string.Empty;
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }
    }
}
