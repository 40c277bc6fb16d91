/*
 * Lists the active events of the ship chosen by the parent selector, one clone per event. It
 * reloads whenever that ship's state reports changed events. On every selection change the
 * subscription moves to the new ship's state.
 */
using System;
using JetBrains.Annotations;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    [ClassTooltip("Populates the child for each active event on the parent ship.")]
    public class UIShipDuelEventPopulator : UIParentSelectorListenerPopulator<ShipConfiguration>
    {
        /// <summary>
        /// State currently subscribed; its handler is removed before the next state replaces it.
        /// </summary>
        private ShipState m_subscribedState;

        private void OnEventsChanged(ShipState state)
        {
            Reload();
        }

        protected override void NotifySelectionChanged(ShipConfiguration selection)
        {
            base.NotifySelectionChanged(selection);
            ShipState state = ShipDuelManager.Instance.CurrentState.GetShip( selection );

            if (m_subscribedState != null)
            {
                m_subscribedState.UnsubscribeEventsChanged(OnEventsChanged);
            }

            m_subscribedState = state;

            if (m_subscribedState != null)
            {
                m_subscribedState.SubscribeEventsChanged(OnEventsChanged);
            }

            Reload();
        }

        private void Reload()
        {
            var state = ShipDuelManager.Instance.CurrentState.GetShip(ParentSelector.SelectedObject);

            if (state != null && state.ShipEvents != null)
            {
                // Populate receives the event count before the clones are filled, and clone i gets
                // ShipEvents[i].
                Populate(state.ShipEvents.Count);

                for (int i = 0; i < state.ShipEvents.Count; ++i)
                {
                    var child = ActivateClone<ISelectAnObjectMutable<ShipDuelEventInstance>>(i);
                    child.SelectedObject = state.ShipEvents[i];
                }
            }
            else
            {
                // A missing ship state or event list yields zero children.
                Populate(0);
            }
        }
    }
}
