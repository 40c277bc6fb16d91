/*
 * Shows the selected disposition's circular icon on the attached sprite, hiding it with alpha 0
 * when nothing is selected or the disposition has no circular icon name set; the sprite is fetched
 * lazily on the first selection change.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Populates the attached sprite with the icon for the selected disposition.")]
    [RequireComponent(typeof(UISprite))]
    public class UIDispositionIconGetter : UIParentSelectorListener<DispositionGameData>
    {
        private UISprite m_sprite;

        protected override void NotifySelectionChanged(DispositionGameData selection)
        {
            base.NotifySelectionChanged(selection);
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            if (selection != null && !string.IsNullOrEmpty(selection.CircularIcon))
            {
                selection.GetCircularSpriteIcon().CopyDataToSprite(m_sprite);
                m_sprite.alpha = 1;
            }
            else
            {
                m_sprite.alpha = 0;
            }
        }
    }
}
