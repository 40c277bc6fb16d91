/*
 * Pairs a kill-camera frequency with a string id; ToString returns the localized label from the
 * GUI string table.
 */
namespace Game.UI
{
    using static Game.GameMode;

	public struct UIKillCamEventModeData
	{
        public KillCamFrequency Frequency;
        public int StringID;
        
        public UIKillCamEventModeData( KillCamFrequency frequency, int stringID )
        {
            Frequency = frequency;
            StringID = stringID;
        }
        public override string ToString()
        { 
            return GuiStringTable.GetText( StringID );
        }
	}
}
