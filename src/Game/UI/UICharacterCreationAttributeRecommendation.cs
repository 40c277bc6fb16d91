/*
 * Marks an attribute with a gold or silver star when the character's chosen classes favour it, and
 * builds the tooltip text for that star. A static method scores the attribute over every class the
 * character holds: two points when the class lists it as god-tier and one point when it lists it
 * as pro-tier. The score is compared with fixed thresholds for a single class and with thresholds
 * from character-creation settings for a multiclass character. The star refreshes only on class
 * changes and is always hidden in expert mode.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UICharacterCreationAttributeRecommendation : UICharacterCreationElement
    {
        public AttributeType AttributeType;
        public UISprite Sprite;

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);
            // Only class changes can move the score, so other signals leave the star as it is.
            if ((type & CharacterCreationValueType.Class) != CharacterCreationValueType.None)
            {
                if (this.Sprite != null)
                {
                    // Expert mode hides the star whatever the score.
                    if (GameState.Option.Expert)
                    {
                        this.Sprite.enabled = false;
                    }
                    else
                    {
                        AttributeRecommendationLevel recommendationLevel = GetRecommendationLevel(base.Owner.SelectedObject, this.AttributeType);
                        if (recommendationLevel == AttributeRecommendationLevel.Gold)
                        {
                            this.Sprite.enabled = true;
                            this.Sprite.spriteName = "gold_star";
                            // Resizes the widget to the native size of the newly assigned sprite.
                            this.Sprite.MakePixelPerfect();
                        }
                        else if (recommendationLevel == AttributeRecommendationLevel.Silver)
                        {
                            this.Sprite.enabled = true;
                            this.Sprite.spriteName = "silver_star";
                            this.Sprite.MakePixelPerfect();
                        }
                        else
                        {
                            this.Sprite.enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns Gold, Silver or None for one attribute. Example: a single class that lists the
        /// attribute as god-tier scores 2, which meets the default gold threshold of 2; a class
        /// that lists it only as pro-tier scores 1, giving silver. A multiclass character with
        /// god-tier in one class and pro-tier in another scores 3, and that score is tested against
        /// the settings thresholds instead.
        /// </summary>
        public static AttributeRecommendationLevel GetRecommendationLevel(IHasCharacterClasses character, AttributeType attribute)
        {
            int score = 0;
            // Entries whose class is empty, or not currently held by the character, add nothing to
            // the score.
            foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> pair in character.GetAllClassLevelData())
            {
                CharacterClassGameData key = pair.Key;
                if (!DataObject.IsNullOrEmpty(key) && IHasCharacterClassesUtility.HasClass(character, pair.Key))
                {
                    // Null entries are skipped. An attribute listed twice in a tier counts twice.
                    foreach (AttributeGameData godTierAttribute in key.GodTierAttributes)
                    {
                        if ((godTierAttribute != null) && (godTierAttribute.Type == attribute))
                        {
                            score += 2;
                        }
                    }
                    foreach (AttributeGameData proTierAttribute in key.ProTierAttributes)
                    {
                        if ((proTierAttribute != null) && (proTierAttribute.Type == attribute))
                        {
                            score++;
                        }
                    }
                }
            }
            // These are the defaults for a single-class character.
            int goldThreshold = 2;
            int silverThreshold = 1;
            if (IHasCharacterClassesUtility.IsMulticlassed(character))
            {
                goldThreshold = CharacterCreationSettingsGameData.Instance.MulticlassAttributeGoldStarThreshold;
                silverThreshold = CharacterCreationSettingsGameData.Instance.MulticlassAttributeSilverStarThreshold;
            }
            // Gold is tested first, so a score that meets both thresholds gives gold.
            if (score >= goldThreshold)
            {
                return AttributeRecommendationLevel.Gold;
            }
            if (score >= silverThreshold)
            {
                return AttributeRecommendationLevel.Silver;
            }
            return AttributeRecommendationLevel.None;
        }

        /// <summary>
        /// Nothing happens while the star is hidden, including on hover end, so a tooltip is shown
        /// or hidden only while the sprite is enabled.
        /// </summary>
        private void OnTooltip(bool over)
        {
            if (this.Sprite.enabled)
            {
                if (over)
                {
                    UIActionBarTooltip.GlobalShow(this.Sprite, this.GetText());
                }
                else
                {
                    UIBaseTooltip.GlobalHide();
                }
            }
        }

        /// <summary>
        /// Recomputes the level from the current classes rather than reading the sprite's state.
        /// For gold or silver it inserts the upper-cased class title, chosen by the character's
        /// gender, into the matching format string; for no recommendation it returns an empty
        /// string.
        /// </summary>
        public string GetText()
        {
            AttributeRecommendationLevel recommendationLevel = GetRecommendationLevel(base.Owner.SelectedObject, this.AttributeType);
            if (recommendationLevel == AttributeRecommendationLevel.Gold)
            {
                return GuiStringTable.Format(0x6be, new object[] { GuiStringTable.GetText(IHasCharacterClassesUtility.GetClassTitleStringID(base.Owner.SelectedObject), (Gender) base.Owner.SelectedObject.Gender).ToUpper(TextUtils.CurrentCulture) });
            }
            if (recommendationLevel == AttributeRecommendationLevel.Silver)
            {
                return GuiStringTable.Format(0x6bf, new object[] { GuiStringTable.GetText(IHasCharacterClassesUtility.GetClassTitleStringID(base.Owner.SelectedObject), (Gender) base.Owner.SelectedObject.Gender).ToUpper(TextUtils.CurrentCulture) });
            }
            return string.Empty;
        }
    }
}
