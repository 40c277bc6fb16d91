/*
 * The biography entry of the journal's tree list: the player character's story so far.
 */
namespace Game.UI
{
	public class JournalTreeListBiographies : ITreeListContent
	{
		public string GetTreeListDisplayName()
		{
			return GuiStringTable.GetText(1848);
		}
	}
}
