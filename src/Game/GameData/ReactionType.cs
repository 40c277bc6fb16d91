/*
 * Lists reaction kinds, with None (0) as the default, then Hit through PickedUp at 1 to 11 in
 * declared order. Four of them carry Description display text.
 */
namespace Game.GameData
{
    public enum ReactionType
    {
        None = 0,
	    Hit,
	    Stun,
	    Dead,
	    Standup,
	    Knockdown,
        
        [System.ComponentModel.Description("Ground Impact")]
        GroundImpact,
	    
        Deadprone,
	    
        [System.ComponentModel.Description("Pushed Back")]
        PushedBack,
	    
        [System.ComponentModel.Description("Pulled Forward")]
        PulledForward,
        
        Jump,
        
        [System.ComponentModel.Description("Picked Up")]
        PickedUp
	}
}
