/*
 * Names five map visibility states, numbered 0 to 4, with Locked as the zero default.
 */
namespace Game.GameData
{
    public enum MapVisibilityType
    {
        Locked,
        Unlocked,
        Hidden,
        
        [System.ComponentModel.Description("Developer Only")]
        DeveloperOnly,
        
        Unidentified,
    }
}
