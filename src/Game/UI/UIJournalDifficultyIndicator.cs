/*
 * Gives the difficulty sprite on this object a tooltip. On hover it hands itself to the global
 * tooltip, and GetTooltipContent picks the text by matching the sprite's current name against the
 * level names. Levels 1 to 4 each accept two naming schemes. The name and icon members return
 * empty values.
 */
namespace Game.UI
{
    using GameData;
    using UnityEngine;

    public class UIJournalDifficultyIndicator : MonoBehaviour, IAbilityTooltipContent, IDisplayName, IIcon
    {
        /// <summary>
        /// Level 0 has one accepted name; levels 1 to 4 each accept an icon_levelScale_ name or a
        /// questDifficulty_ name.
        /// </summary>
        private string levelScale0SpriteName    = "questDifficulty_None";
        private string levelScale1SpriteName    = "icon_levelScale_1";
        private string levelScale1SpriteNameAlt = "questDifficulty_1";
        private string levelScale2SpriteName    = "icon_levelScale_2";
        private string levelScale2SpriteNameAlt = "questDifficulty_2";
        private string levelScale3SpriteName    = "icon_levelScale_3";
        private string levelScale3SpriteNameAlt = "questDifficulty_3";
        private string levelScale4SpriteName    = "icon_levelScale_4";
        private string levelScale4SpriteNameAlt = "questDifficulty_4";

        private UISprite m_levelScaleSprite;

        void Awake()
        {
            // Cached once; GetTooltipContent reads spriteName from it on every call, so it
            // reflects whatever sprite is set at hover time.
            m_levelScaleSprite = GetComponent<UISprite>();
        }

        public string GetName(Gender gender)
        {
            return string.Empty;
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // Case is ignored, so "QuestDifficulty_2" also matches level 2; checks run from level
            // 0 upward and the first match picks the string.
            if (levelScale0SpriteName.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase))
            {
                return GuiStringTable.GetText(4680);
            }
            else if (levelScale1SpriteName.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase) ||
                     levelScale1SpriteNameAlt.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase))
            {
                return GuiStringTable.GetText(4681);
            }
            else if (levelScale2SpriteName.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase) ||
                     levelScale2SpriteNameAlt.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase))
            {
                return GuiStringTable.GetText(4682);
            }
            else if (levelScale3SpriteName.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase) ||
                     levelScale3SpriteNameAlt.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase))
            {
                return GuiStringTable.GetText(4683);
            }
            else if (levelScale4SpriteName.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase) ||
                     levelScale4SpriteNameAlt.Equals(m_levelScaleSprite.spriteName, System.StringComparison.OrdinalIgnoreCase))
            {
                return GuiStringTable.GetText(4684);
            }

            // Any other sprite name gives null rather than an empty string.
            return null;
        }

        void OnTooltip(bool hover)
        {
            if (hover)
            {
                // A zero-size rect at the indicator's world position anchors the tooltip, with
                // this object as its content source.
                UIBaseTooltip.GlobalShowGeneric(new Rect(transform.position, Vector2.zero), this);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }
    }
}
