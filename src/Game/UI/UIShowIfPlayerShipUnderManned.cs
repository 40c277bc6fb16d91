/*
 * Each frame, shows m_target only when a ship is undermanned. The ship is the parent selector's
 * ship if there is a selector; otherwise it is the active player ship, tested only while the world
 * map player is sailing. Without a ship manager the target is hidden.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Enables the target object when the player's ship is undercrewed.")]
    public class UIShowIfPlayerShipUnderManned : UIParentSelectorListener<ShipConfiguration>
    {
        [SerializeField] private GameObject m_target;

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (ShipManager.Instance)
            {
                ShipConfiguration ship;
                if (ParentSelector != null)
                {
                    ship = ParentSelector.SelectedObject;
                }
                else
                {
                    ship = ShipManager.Instance.GetActivePlayerShip();
                    // The sailing check applies only to the active-ship fallback; a selected ship
                    // is tested wherever the player is.
                    if (!WorldMapPlayer.Instance || WorldMapPlayer.Instance.CurrentTransitMode != GameData.WorldMapTransitMode.Sailing)
                    {
                        m_target.SetActive(false);
                        return;
                    }
                }
                m_target.SetActive(ship != null && ship.IsUnderManned);
            }
            else
            {
                m_target.SetActive(false);
            }
        }
    }
}
