/*
 * Pairs a level-scaling option with a string id; ToString returns the localized label from the GUI
 * string table.
 */
namespace Game.UI
{
    using Game.GameData;

    public struct UILevelScalingDropdownData
    {
        public LevelScalingOption Setting;
        public int StringID;

        public UILevelScalingDropdownData( LevelScalingOption setting, int stringID )
        {
            Setting = setting;
            StringID = stringID;
        }

        public override string ToString()
        {
            return GuiStringTable.GetText( StringID );
        }
    }
}
