/*
 * Dropdown entry for camp bonuses that hides the shared tooltip whenever hover ends or the item's
 * content is not affliction data.
 */
using UnityEngine;

namespace Game.UI
{
    using System;
    using Game.GameData;

    /// <summary>
    /// Special dropdown item for camp bonuses.
    /// </summary>
    [Obsolete( "Camping does not provide these bonuses any more." )]
    public class UIDropdownCampBonusItem : UIDropdownItem
    {
        [Tooltip("Widget to anchor this item's tooltip to.")]
        public UIWidget TooltipAnchor;

        /// <summary>
        /// Hides the tooltip unless we're hovering over a camp bonus.
        /// </summary>
        /// <param name="state">Whether we've just started or stopped hovering</param>
        private void OnTooltip( bool state )
        {
            // OnTooltip is NGUI's hover-tooltip message; stopping the hover always reaches the
            // global hide.
            if( state && m_content is AfflictionGameData )
            {
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }
    }
}
