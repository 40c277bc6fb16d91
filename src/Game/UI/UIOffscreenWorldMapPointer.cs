/*
 * Makes the off-screen world-map pointer's icon match its target. The player keeps the base icon
 * texture, while the ship anchor and destinations get a sprite from the world-map atlas. The icon
 * is refreshed when a target is set and again on every update.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIOffscreenWorldMapPointer
        : UIOffscreenObjectPointer
    {
        [SerializeField] private UISprite m_iconSprite;
        [SerializeField] private SpriteKey m_destinationSprite = new SpriteKey(AtlasType.FreeWorldMap, string.Empty);
        [SerializeField] private SpriteKey m_shipAnchorSprite = new SpriteKey(AtlasType.FreeWorldMap, string.Empty);

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            UpdateSprite();
        }

        public override void Set(
            UIOffscreenObjectManager.Style style,
            GameObject target,
            GameObject visualsFrom)
        {
            base.Set(style, target, visualsFrom);
            // Refreshing here as well as in OnyxUpdate shows the right icon as soon as the target
            // changes.
            UpdateSprite();
        }

        private void UpdateSprite()
        {
            WorldMapPlayer rootMapPlayer = WorldMapPlayer.Instance;
            // Without the world-map player the target can't be classified, so the icons shown stay
            // as they were.
            if (rootMapPlayer == null)
            {
                return;
            }

            // Check if we're pointing to the player.
            if (Target == rootMapPlayer.gameObject)
            {
                IconTexture.gameObject.SetActive(true);
                m_iconSprite.gameObject.SetActive(false);
                return;
            }

            // Check if we're pointing to the ship anchor.
            if (Target == rootMapPlayer.WaterVisualChild.gameObject)
            {
                m_shipAnchorSprite.CopyDataToSprite(m_iconSprite);
            }
            // This is a destination.
            else
            {
                // Any target that is neither the player nor its water visual child counts as a
                // destination.
                m_destinationSprite.CopyDataToSprite(m_iconSprite);
            }

            IconTexture.gameObject.SetActive(false);
            m_iconSprite.gameObject.SetActive(true);
        }
    }
}
