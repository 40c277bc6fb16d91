/*
 * Two hit reaction kinds: Normal (0, the default) and Prone (1).
 */
namespace Game.GameData
{
	public enum HitReactType
	{
		Normal,
		Prone
	}
}
