/*
 * Ambient music states, with Default as the zero value.
 */
namespace Game.GameData
{
	public enum AmbientMusicStateType
	{
		Default,
		Stealth,
		Conversation
	}
}
