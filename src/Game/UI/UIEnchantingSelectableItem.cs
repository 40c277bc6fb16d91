/*
 * Inventory grid entry that lets the player pick an item as the enchant target. A click writes the
 * entry's item into the parent selector when that selector is mutable. Reloading the item, or a
 * change of selection, sets the toggle when this item is the selected one, and makes the button
 * look enabled only for Equippables that have an enchant available.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIEnchantingSelectableItem : UIParentSelectorListener<Item>
    {
        [SerializeField]
        private UIInventoryGridItem m_gridItem;

        [SerializeField]
        private UIMultiSpriteImageButton m_button;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            UpdateEnabledState();
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // An unassigned button falls back to the component on the same object.
            if (m_button == null)
            {
                m_button = GetComponent<UIMultiSpriteImageButton>();
            }
            // Subscribing here means any reload of the grid item refreshes both the toggle and the
            // enabled look.
            m_gridItem.OnItemReload.Subscribe(OnLoadedItemChanged);
        }

        public void UpdateEnabledState()
        {
            Equippable equippable = m_gridItem.Item as Equippable;
            m_button.SetAppearEnabled(equippable != null && equippable.HasEnchantAvailable());
        }

        private void OnClick()
        {
            // A read-only parent selector leaves the click with no effect.
            ISelectAnObjectMutable<Item> selector = ParentSelector as ISelectAnObjectMutable<Item>;
            if (selector != null)
            {
                selector.SelectedObject = m_gridItem.Item;
            }
        }

        private void OnLoadedItemChanged(UIInventoryBaseGridItem sender)
        {
            NotifySelectionChanged(ParentSelector.SelectedObject);
            UpdateEnabledState();
        }

        protected override void NotifySelectionChanged(Item selection)
        {
            base.NotifySelectionChanged(selection);
            m_button.SetToggleState(selection == m_gridItem.Item);
        }
    }
}
