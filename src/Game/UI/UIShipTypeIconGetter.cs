/*
 * Sprite showing the selected ship's type icon in one of two art styles chosen in the inspector,
 * hidden when nothing is selected.
 */
using Game.GameData;
using UnityEngine;
using System.IO;
using Onyx;

namespace Game.UI
{
    [RequireComponent(typeof(UISprite))]
    public class UIShipTypeIconGetter : UIParentSelectorListener<ShipConfiguration>
    {
        public enum Style
        {
            Metal,
            Parchment,
        }

        private UISprite m_sprite;

        [SerializeField]
        private Style m_style = Style.Metal;

        protected override void NotifySelectionChanged(ShipConfiguration selection)
        {
            base.NotifySelectionChanged(selection);

            if (this.m_sprite == null)
            {
                this.m_sprite = GetComponent<UISprite>();
            }

            if (selection != null)
            {
                // Parchment switches to the CityMap atlas and uses the icon path's file name
                // without folder or extension, so Icons/Sloop.png gives the sprite name Sloop.
                if (m_style == Style.Parchment)
                {
                    this.m_sprite.atlas = SingletonBehavior<UIAtlasManager>.Instance.CityMap;
                    this.m_sprite.spriteName = Path.GetFileNameWithoutExtension(selection.ShipData.ShipTypeIconParchment);
                }
                else
                {
                    selection.GetSpriteIcon().CopyDataToSprite(this.m_sprite);
                }

                // Resizes to the sprite's native size and makes it visible again after an earlier
                // hide.
                this.m_sprite.MakePixelPerfect();
                this.m_sprite.alpha = 1;
            }
            else
            {
                this.m_sprite.spriteName = string.Empty;
                // Clearing the name and setting alpha to 0 hides the sprite without disabling the
                // component.
                this.m_sprite.alpha = 0;
            }
        }
    }
}
