/*
 * Tree-list entry that can fill a given UITreeListItem with child items.
 */
using Game.UI;

namespace Game
{
	public interface ITreeListContentWithChildren : ITreeListContent
	{
		void LoadTreeListChildren(UITreeListItem intoItem);
	}
}
