/*
 * Holds a copy of what is being dragged in the inventory: the item, its source grid slot and
 * whether the drag is real.
 */
using Onyx;

namespace Game.UI
{
    public struct DragState
    {
        public Item DraggedItem;

        public UIInventoryBaseGridItem DraggedSource;

        public bool RealDrag;

        /// <summary>
        /// Takes the current drag fields from the global inventory at the moment of construction.
        /// </summary>
        public DragState(UIGlobalInventory global) : this(global.DraggedItem, global.DraggedSource, global.RealDrag)
        {
        }

        public DragState(Item draggedItem, UIInventoryBaseGridItem draggedSource, bool realDrag)
        {
            DraggedItem = draggedItem;
            DraggedSource = draggedSource;
            RealDrag = realDrag;
        }
    }
}
