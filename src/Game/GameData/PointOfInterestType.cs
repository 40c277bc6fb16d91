/*
 * Lists kinds of point of interest, with None (0) as the default. The three transition kinds are 1
 * to 3, and Player comes last at 8.
 */
namespace Game.GameData
{
    public enum PointOfInterestType
    {
        None,

        [System.ComponentModel.Description("Transition Normal")]
        TransitionNormal,
        
        [System.ComponentModel.Description("Transition Map")]
        TransitionMap,
        
        [System.ComponentModel.Description("Transition Door")]
        TransitionDoor,
        
        Monument,
        
        [System.ComponentModel.Description("User Note")]
        UserNote,
        
        Generic,
        
        Companion,

        Player
    }
}
