/*
 * The inventory's item filter: the kinds of item (ItemFilter bits) the player wants to see. Grid
 * items that don't match are drawn faded; every change of the filter is raised through
 * FilterChanged.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
	public static class UIInventoryFilterManager
	{
		public static readonly OnyxEvent<ItemFilter> FilterChanged = new OnyxEvent<ItemFilter>();

		/// No bit set shows everything.
		public static ItemFilter Filter { get; private set; }

		public static bool Accepts(ItemGameData item)
		{
			return Filter == 0 || (item != null && (item.FilterType & Filter) != 0);
		}

		public static bool Accepts(Item item)
		{
			return item != null && Accepts(item.ItemData);
		}
	}
}
