/*
 * Lists movement modes, with None as the zero default ahead of Walk, Run and Teleport.
 */
namespace Game.GameData
{
    public enum MovementType 
    {
        None,
        Walk,
        Run,
        Teleport
	}
}
