/*
 * Icon for one ship triumph: it shows the triumph's sprite when the data has an icon and shows the
 * triumph as an ability tooltip while hovered.
 */
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    public class UIShipTriumphIcon : UISelectAnObject<ShipTriumphGameData>
    {
        [Tooltip("Sprite that displays the trophy icon.")]
        public UISprite Icon;

        protected override void NotifySelectionChanged(ShipTriumphGameData selection)
        {
            base.NotifySelectionChanged(selection);

            // Missing or empty data, or a blank icon path, disables the sprite instead of leaving
            // an old image visible.
            if (!DataObject.IsNullOrEmpty(SelectedObject) && !string.IsNullOrEmpty(SelectedObject.Icon))
            {
                Icon.enabled = true;
                SelectedObject.GetSpriteIcon().CopyDataToSprite(Icon);
            }
            else
            {
                Icon.enabled = false;
            }
        }

        private void OnTooltip(bool over)
        {
            if (over)
            {
                UIAbilityTooltip.GlobalShow(Icon, SelectedObject);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }
    }
}
