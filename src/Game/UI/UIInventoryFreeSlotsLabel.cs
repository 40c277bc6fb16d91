/*
 * Shows how many free slots the selected character's inventory has and switches between a full and
 * a free marker to match. When the parent selector picks a new character, the label drops its
 * subscription to the old inventory's change event, subscribes to the new one and redraws at once.
 * Each later inventory change redraws it again.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIInventoryFreeSlotsLabel : UIParentSelectorListener<CharacterStats>
    {
        public TextMeshPro FreeSpace;
        public GameObject Full;
        public GameObject Free;

        private Inventory m_selectedInventory;

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            // Unsubscribing first stops the previous inventory from still redrawing this label
            // after the selection has moved on.
            if(m_selectedInventory)
            {
                m_selectedInventory.OnChanged.Unsubscribe(OnInventoryChanged);
            }

            m_selectedInventory = selection.GetComponent<Inventory>();

            if(m_selectedInventory)
            {
                m_selectedInventory.OnChanged.Subscribe(OnInventoryChanged);
            }
            UpdateLabel();
        }

        void OnInventoryChanged(BaseInventory sender)
        {
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if(m_selectedInventory == null)
            {
                Full.SetActive(false);
                Free.SetActive(false);
                return;
            }

            OnyxInt freeSpace = m_selectedInventory.GetFreeSpace();
            FreeSpace.text = freeSpace.ToString();

            // Zero or fewer free slots counts as full: 0 shows Full and hides Free, while 3 shows
            // Free.
            if(freeSpace <= 0)
            {
                Full.SetActive(true);
                Free.SetActive(false);
            }
            else
            {
                Full.SetActive(false);
                Free.SetActive(true);
            }
        }
    }
}
