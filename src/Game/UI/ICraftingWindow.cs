/*
 * A window that crafts from recipes (crafting, enchanting): its parts reload when a recipe has
 * been crafted.
 */
using Onyx;

namespace Game.UI
{
	public interface ICraftingWindow
	{
		OnyxEvent OnRecipeCrafted { get; }
	}
}
