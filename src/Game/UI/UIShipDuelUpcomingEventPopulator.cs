/*
 * When the selected turn key changes, clears the widgets and creates one upcoming-event widget for
 * each event scheduled on that participant's ship for that turn. Widgets are created only while a
 * combat encounter is active.
 */
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Populates widgets for each currently warning
    /// event for the current ship duel participants.
    /// </summary>
    public class UIShipDuelUpcomingEventPopulator : UIParentSelectorListenerPopulator<ShipDuelTurnKey>
    {
        protected override void NotifySelectionChanged(ShipDuelTurnKey selection)
        {
            base.NotifySelectionChanged(selection);

            Populate(selection);
        }

        private void Populate(ShipDuelTurnKey turnKey)
        {
            // The base Populate(0) clears existing widgets; this private overload hides it by
            // taking a turn key.
            base.Populate(0);

            if (ShipDuelManager.IsInCombatEncounter())
            {
                foreach (var ev in SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(turnKey.Participant).GetEventsOnTurn(turnKey))
                {
                    var widget = ActivateClone<UIShipDuelUpcomingEventWidget>();
                    widget.SelectedObject = ev;
                }
            }
        }
    }
}
