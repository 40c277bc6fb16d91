/*
 * Supplies the label an entry shows in a UI tree list.
 */
using Game.UI;

namespace Game
{
	public interface ITreeListContent
	{
		string GetTreeListDisplayName();
	}
}
