/*
 * Pairs a flavour-text mode with a string id; ToString returns the localized label from the GUI
 * string table.
 */
namespace Game.UI
{
    using static Game.GameMode;

	public struct UIKillCamFlavorModeData
	{
        public KillCamFlavorMode FlavorMode;
        public int StringID;
        
        public UIKillCamFlavorModeData( KillCamFlavorMode flavorMode, int stringID )
        {
            FlavorMode = flavorMode;
            StringID = stringID;
        }
        public override string ToString()
        { 
            return GuiStringTable.GetText( StringID );
        }
	}
}
