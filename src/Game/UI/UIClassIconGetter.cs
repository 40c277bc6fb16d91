/*
 * Copies the selected class's icon onto the attached UISprite. A null selection hides the sprite
 * by setting alpha to 0 rather than clearing it, and a later non-null selection restores alpha to
 * 1 after copying.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Displays the Icon of the selected Character Class.")]
    [RequireComponent(typeof(UISprite))]
    public class UIClassIconGetter : UIParentSelectorListener<CharacterClassGameData>
    {
        private UISprite m_sprite;

        protected override void NotifySelectionChanged(CharacterClassGameData selection)
        {
            base.NotifySelectionChanged(selection);
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            if (selection == null)
            {
                m_sprite.alpha = 0;
                return;
            }

            selection.GetSpriteIcon().CopyDataToSprite(m_sprite);
            m_sprite.alpha = 1;
        }
    }
}
