/*
 * Shows the crew slots of the selected ship duel event as a grid of reference items and keeps the
 * event and the grid in step in both directions. The grid redraws when the selected event reports
 * crew changes. Each clone's add and remove events assign or unassign crew on that event. Reload
 * clears every clone and activates one per unit of crew capacity.
 */
using System;
using Game.GameData;
using JetBrains.Annotations;

namespace Game.UI
{
    [UsedImplicitly]
    public class UIShipDuelEventAssignedCrewGrid : UIParentSelectorListenerPopulator<ShipDuelEventInstance>
    {
        /// <summary>
        /// Event currently holding this grid's crew-changed handler, kept so the handler can be
        /// detached before the next selection is stored.
        /// </summary>
        private ShipDuelEventInstance m_subscribedInstance;
        
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Reload();
        }

        protected override void NotifySelectionChanged(ShipDuelEventInstance selection)
        {
            base.NotifySelectionChanged(selection);

            // Detaching from the previous event first stops it from triggering reloads after it is
            // no longer selected.
            if (m_subscribedInstance != null)
            {
                m_subscribedInstance.OnAssignedCrewChanged -= AssignedCrewChanged;
            }

            m_subscribedInstance = selection;

            if (m_subscribedInstance != null)
            {
                m_subscribedInstance.OnAssignedCrewChanged += AssignedCrewChanged;
            }

            Reload();
        }

        protected override void InitClone(UnityEngine.GameObject clone)
        {
            base.InitClone(clone);
            var item = clone.GetComponent<UIInventoryGridReferenceItem>();
            // Handlers attached here are detached in DeinitClone, keeping each clone's
            // subscriptions paired.
            item.OnReferenceItemRemoved.Subscribe(OnItemRemoved);
            item.OnReferenceItemAdded.Subscribe(OnItemAdded);
        }

        protected override void DeinitClone(UnityEngine.GameObject clone)
        {
            base.DeinitClone(clone);
            var item = clone.GetComponent<UIInventoryGridReferenceItem>();

            item.OnReferenceItemRemoved.UnsubscribeSafe(OnItemRemoved);
            item.OnReferenceItemAdded.UnsubscribeSafe(OnItemAdded);
        }

        private void AssignedCrewChanged(ShipDuelEventInstance sender)
        {
            Reload();
        }

        private void Reload()
        {
            // Every reload clears all clones and rebuilds the slots from the current event data.
            ClearClones();
            var selection = ParentSelector.SelectedObject;
            if (selection != null)
            {
                // With capacity 3 and one crew member assigned, slot 0 shows that member and slots
                // 1 and 2 are unset.
                for (int i = 0, ilen = selection.EventData.CrewCapacity; i < ilen; ++i)
                {
                    var item = ActivateClone<UIInventoryGridReferenceItem>(i);

                    if (selection.CrewAssigned != null && i < selection.CrewAssigned.Count)
                    {
                        item.SetItem(selection.CrewAssigned[i]);
                    }
                    else
                    {
                        item.UnsetItem();
                    }
                }
            }
        }

        private void OnItemRemoved(UIInventoryGridReferenceItem sender, Item item)
        {
            var selection = ParentSelector.SelectedObject;
            // Removed items that are not ShipCrewMember are ignored, as is any removal while
            // nothing is selected.
            var member = item as ShipCrewMember;

            if (selection != null && selection.CrewAssigned != null && member != null)
            {
                selection.UnassignCrewMember(member);
            }
        }

        private void OnItemAdded(UIInventoryGridReferenceItem sender, Item item)
        {
            var selection = ParentSelector.SelectedObject;
            var member = item as ShipCrewMember;

            if (selection != null && member != null)
            {
                // The member first goes through the parent state's RemoveCrewMemberFromEvents and
                // is then assigned to this event.
                selection.ParentState.RemoveCrewMemberFromEvents(member);
                selection.AssignCrewMember(member);
            }
        }
    }
}
