/*
 * Supplies the journal's quests page, with an empty display name, whose children are the quests that
 * the quest manager holds, each shown by its title.
 */
namespace Game.UI
{
	public class JournalTreeListQuestsPage : ITreeListContentWithChildren
	{
		public string GetTreeListDisplayName()
		{
			return string.Empty;
		}

		public void LoadTreeListChildren(UITreeListItem intoItem)
		{
			foreach (Quest quest in QuestManager.Instance.GetLoadedQuestList())
			{
				intoItem.AddChild(quest);
			}
		}
	}
}
