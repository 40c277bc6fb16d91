/*
 * Says whether a tactical-mode turn pass was forced or came from the UI.
 */
namespace Game.TacticalMode
{
	public enum PassTurnStyle
	{
		Forced,
		UI,
		MoveOnly
	}
}
