/*
 * Which log a console message belongs to: the combat log, the dialogue results, or both; big
 * dialogue messages are conversation lines shown in full.
 */
namespace Game
{
	public enum ConsoleState
	{
		Combat,
		Dialogue,
		Both,
		DialogueBig,
	}
}
