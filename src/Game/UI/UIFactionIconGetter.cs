/*
 * Copies the selected faction's round or square icon onto the attached sprite according to Style,
 * which defaults to Round; the sprite is fetched lazily on the first selection change.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Populates the attached sprite with the icon for the selected faction.")]
    [RequireComponent(typeof(UISprite))]
    public class UIFactionIconGetter : UIParentSelectorListener<FactionGameData>
    {
        public enum IconStyle { Square, Round };
        public IconStyle Style = IconStyle.Round;
        private UISprite m_sprite;

        protected override void NotifySelectionChanged(FactionGameData selection)
        {
            base.NotifySelectionChanged(selection);
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            // A null faction empties the sprite name instead of hiding via alpha; alpha is never
            // changed here.
            if (selection == null)
            {
                m_sprite.spriteName = string.Empty;
                return;
            }
            // A Style value matching neither case leaves the sprite as it was.
            switch (Style)
            {
                case IconStyle.Round:
                    SpriteKey roundSpriteKey = selection.GetRoundSpriteIcon();
                    roundSpriteKey.CopyDataToSprite(m_sprite);
                    break;
                case IconStyle.Square:
                    selection.GetSpriteIcon().CopyDataToSprite(m_sprite);
                    break;
            }
        }
    }
}
