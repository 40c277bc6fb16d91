using Game;
using Xunit;

namespace Tests
{
	// StringTableManager loading the game's string tables from the localized folder, as GuiStringTable reads them.
	[Collection("Engine")]
	public class StringTableTests
	{
		[Fact]
		public void TheGuiTableGivesAnEntrysTextAndAMissingIdAPlaceholder()
		{
			StringTableManager.Init();
			Assert.Equal("Yes", GuiStringTable.GetText(2));
			Assert.Equal("*gui 999*", GuiStringTable.GetText(999));
		}
	}
}
