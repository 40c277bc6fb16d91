/*
 * Copies the selected ship duel event's icon into the attached sprite; when nothing is selected,
 * the sprite is made fully transparent instead of being disabled.
 */
using System;
using JetBrains.Annotations;

namespace Game.UI
{
    [UsedImplicitly]
    [Serializable]
    [UnityEngine.RequireComponent(typeof(UISprite))]
    public class UIShipDuelEventIconGetter : UIParentSelectorListener<ShipDuelEventInstance>
    {
        private UISprite m_sprite;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_sprite = GetComponent<UISprite>();
        }

        protected override void NotifySelectionChanged(ShipDuelEventInstance selection)
        {
            base.NotifySelectionChanged(selection);

            if (selection != null)
            {
                selection.GetSpriteIcon().CopyDataToSprite(m_sprite);
                m_sprite.alpha = 1f;
            }
            else
            {
                // The previous icon data stays on the sprite, and only the alpha hides it.
                m_sprite.alpha = 0f;
            }
        }
    }
}
