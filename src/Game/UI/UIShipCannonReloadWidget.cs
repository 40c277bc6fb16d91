/*
 * Shows or hides a reload countdown for the cannon in the parent grid item during a ship duel. On
 * each grid item reload it asks the duel's player state whether that slot is loaded on the current
 * turn. If it is, the label and its widget are made invisible; if not, the label shows the
 * remaining reload turns.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIShipCannonReloadWidget : UIInventoryGridItemDependentBehavior
    {
        [SerializeField]
        private UIWidget m_reloadWidget;

        [SerializeField]
        private TextMeshPro m_reloadTimeLabel;

        protected override void Reload(UIInventoryBaseGridItem gridItem)
        {
            base.Reload(gridItem);

            // Outside a duel there is no state to read, so the widget keeps whatever visibility it
            // had last.
            if (!ShipDuelManager.Instance)
            {
                return;
            }

            //look up for the cannon's reload time
            if (ShipDuelManager.Instance.CurrentState.Player.IsCannonLoaded(ParentGridItem.GetShipUpgradeSlotKey(), ShipDuelManager.Instance.CurrentState.CurrentTurn))
            {
                // Visibility is changed only through alpha, so both objects stay active either
                // way.
                m_reloadTimeLabel.alpha = 0.0f;
                m_reloadWidget.alpha = 0.0f;
            }
            else
            {
                // Both the label and its backing widget go back to full alpha, so they show again
                // after being hidden on an earlier turn.
                m_reloadTimeLabel.text = ShipDuelManager.Instance.CurrentState.Player.GetCannonRemainingReloadTurns(ParentGridItem.GetShipUpgradeSlotKey(), ShipDuelManager.Instance.CurrentState.CurrentTurn).ToStringObfuscate();                
                m_reloadTimeLabel.alpha = 1.0f;
                m_reloadWidget.alpha = 1.0f;
            }            
        }
    }
}
