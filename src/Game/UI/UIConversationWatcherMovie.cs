/*
 * The film-style borders shown while the player watches a conversation between others; Hide
 * removes them.
 */
using Onyx;

namespace Game.UI
{
	public class UIConversationWatcherMovie : SingletonBehavior<UIConversationWatcherMovie>
	{

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
